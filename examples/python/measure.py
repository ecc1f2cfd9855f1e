#!/usr/bin/env python3
"""Example script for the Python plugin's step "Python Script" (Linux).

The step starts it as
    python3 [parameters] measure.py [ActualResultStream-<id>,DetailResultStream-<id>] "<project folder>" [points] [exit code]
and serves both streams as .NET named pipes, which on Linux are the Unix sockets
$TMPDIR/CoreFxPipe_<name>. Lines written to the actual-result stream become the step's messages;
the detail stream takes one header line "[Name, Unit, Colour]..." and then tab-separated rows.
Exit code 0 passes the step, any other fails it; standard error is added to the step's last message.
"""
import fcntl
import os
import socket
import struct
import sys
import termios
import time


def connect(name):
    sock = socket.socket(socket.AF_UNIX)
    sock.connect(os.path.join(os.environ.get("TMPDIR", "/tmp"), "CoreFxPipe_" + name))
    return sock


def send(sock, text):
    sock.sendall(text.encode("utf-8"))


def drain(sock):
    # The step stops reading once the script has exited, so wait until it has taken every byte.
    while struct.unpack("i", fcntl.ioctl(sock.fileno(), termios.TIOCOUTQ, b"\0" * 4))[0] > 0:
        time.sleep(0.01)
    time.sleep(0.2)


def main():
    actual_name, detail_name = sys.argv[1].strip("[]").split(",")
    points = int(sys.argv[3]) if len(sys.argv) > 3 else 5
    exit_code = int(sys.argv[4]) if len(sys.argv) > 4 else 0
    actual, detail = connect(actual_name), connect(detail_name)

    send(actual, "Measuring %d points\n" % points)
    send(detail, "[Voltage, V, Red][Current, A, Blue]\n")
    for i in range(1, points + 1):
        voltage = 0.5 * i
        send(detail, "%.3f\t%.3f\n" % (voltage, voltage / 10))
    send(actual, "Measured %d points up to %.1f V\n" % (points, 0.5 * points))
    if exit_code != 0:
        print("measurement failed on purpose (exit code %d)" % exit_code, file=sys.stderr)

    drain(actual)
    drain(detail)
    return exit_code


if __name__ == "__main__":
    sys.exit(main())
