// Stand-in for a Digistant calibrator (measuring and sourcing voltage, current, resistance and
// temperature) as driven by the Digistant plugin (part 003) over RS-232 with the DIN 66019
// select/poll link protocol. It opens the far end of a serial line (e.g. one end of a socat pty
// pair) and answers for its own group/user address only:
//   select  "GGUUsr" ENQ -> ACK; then frames STX text LF ETX [block check] -> ACK, or NAK when the
//           header is unknown, a value is invalid or the block check byte is wrong; EOT ends it.
//   poll    "GGUUpo" ENQ -> the reply to the last query as STX text LF ETX [block check], then
//           after the host's ACK an EOT (EOT alone when nothing is pending).
// The block check byte (XOR of all bytes after STX up to and including ETX) is expected and sent
// only when started with "--blockcheck on".
// State is kept from the commands received: measuring function (CONF:VOLT, CONF:CURR,
// CONF:TEMP:FRTD <type>, CONF:TEMP:TCO <type>), units (:UNIT:TEMP:FRTD/TCO), sourced values
// (SOUR:VOLT, SOUR:CURR, SOUR:RES, SOUR:TCO, values as "number suffix", suffix V, A, OHM, CEL,
// FAR or K), manual ranges (SOUR:VOLT|CURR|RES:RANG, used when RANG:AUTO is OFF) and every other
// setting the plugin sends. It is a loopback calibrator: a measurement gives back what it was last
// told to source, in the measuring function's unit (RTD temperatures and resistances are converted
// with the linear coefficient of the RTD type). Queries:
//   STAT:OPER?  operation status register: 16 (measuring) on the first poll after INIT, then 256
//               (measurement value available), 0 without INIT.
//   FETC?       the measured value as "number suffix", e.g. "1.5 V", "23.4 CEL"; needs INIT first.
//   :SYST:ERR?  oldest entry of the error queue as code,"message", or 0,"No error".
//
// Usage: DigistantStandIn <serial device> [--group 0-15] [--user 0-15] [--blockcheck on|off]

using System.Globalization;
using System.Text;

const byte STX = 0x02, ETX = 0x03, EOT = 0x04, ENQ = 0x05, ACK = 0x06, LF = 0x0A, NAK = 0x15;

if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: DigistantStandIn <serial device> [--group 0-15] [--user 0-15] [--blockcheck on|off]");
    return 2;
}

int group = 0, user = 0;
bool blockCheck = false;
for (int i = 1; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--group": group = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        case "--user": user = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        case "--blockcheck": blockCheck = args[i + 1] == "on"; break;
        default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
    }
}

string groupChars = new string(char.ToLowerInvariant(group.ToString("X", CultureInfo.InvariantCulture)[0]), 2);
string userChars = new string(char.ToLowerInvariant(user.ToString("X", CultureInfo.InvariantCulture)[0]), 2);

var settings = new Dictionary<string, string>(StringComparer.Ordinal);
var errors = new Queue<(int Code, string Message)>();
string? pendingReply = null;
// 0 = no measurement started, 1 = measuring, 2 = value available
int measurementState = 0;

// Headers that carry no value or a keyword; value headers are checked in HandleCommand.
var knownHeaders = new HashSet<string>(StringComparer.Ordinal)
{
    ":INST:NSEL", "CONF:VOLT", "CONF:CURR", "CONF:TEMP:FRTD", "CONF:TEMP:TCO", "INIT", "ABOR",
    "SENS:CORR:OFFS", "SENS:CORR:OFFS:STAT", "SENS:TCO:REFJ", "SENS:TCO:REFJ:TMAN",
    "SENS:TCO:REFJ:TMIN0", "SENS:TCO:REFJ:TMAX0", "SENS:TCO:REFJ:TMIN4", "SENS:TCO:REFJ:TMAX4",
    ":UNIT:TEMP:FRTD", ":UNIT:TEMP:TCO",
    "SOUR:VOLT", "SOUR:VOLT:RANG", "SOUR:VOLT:RANG:AUTO", "SOUR:CURR", "SOUR:CURR:RANG", "SOUR:CURR:RANG:AUTO",
    "SOUR:RES", "SOUR:RES:RANG", "SOUR:RES:RANG:AUTO", "SOUR:CORR:COLL", "SOUR:CORR:OFFS:STAT",
    "SOUR:TCO", "SOUR:TCO:REFJ", "SOUR:TCO:REFJ:TMAN", "SOUR:TCO:REFJ:TMIN0", "SOUR:TCO:REFJ:TMAX0",
    "SOUR:TCO:REFJ:TMIN4", "SOUR:TCO:REFJ:TMAX4"
};

using var device = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
Console.WriteLine($"Digistant stand-in on {args[0]}, group {group}, user {user}, block check {(blockCheck ? "on" : "off")}");

var addressBuffer = new StringBuilder();
bool selected = false;
while (true)
{
    int b = device.ReadByte();
    if (b < 0)
    {
        return 0;
    }

    if (selected)
    {
        if (b == EOT)
        {
            selected = false;
        }
        else if (b == STX)
        {
            ReceiveFrame();
        }

        continue;
    }

    if (b == ENQ)
    {
        string address = addressBuffer.ToString();
        addressBuffer.Clear();
        if (address.Length >= 6 && address[^6..^2] == groupChars + userChars)
        {
            if (address.EndsWith("sr", StringComparison.Ordinal))
            {
                selected = true;
                Write(ACK);
            }
            else if (address.EndsWith("po", StringComparison.Ordinal))
            {
                AnswerPoll();
            }
        }
    }
    else if (b is EOT or ACK or NAK)
    {
        addressBuffer.Clear();
    }
    else
    {
        addressBuffer.Append((char)b);
    }
}

void Write(params byte[] bytes)
{
    device.Write(bytes, 0, bytes.Length);
    device.Flush();
}

void ReceiveFrame()
{
    var frame = new List<byte>();
    int b;
    while ((b = device.ReadByte()) >= 0 && b != ETX)
    {
        frame.Add((byte)b);
    }

    if (blockCheck)
    {
        int received = device.ReadByte();
        byte expected = ETX;
        foreach (byte x in frame)
        {
            expected ^= x;
        }

        if (received != expected)
        {
            Console.WriteLine($"block check error: expected {expected:X2}, received {received:X2}");
            errors.Enqueue((-300, "Block check error"));
            Write(NAK);
            return;
        }
    }

    string text = Encoding.ASCII.GetString(frame.ToArray()).TrimEnd('\n', '\r');
    Console.WriteLine("received: " + text);
    Write(HandleCommand(text) ? ACK : NAK);
}

void AnswerPoll()
{
    if (pendingReply is null)
    {
        Write(EOT);
        return;
    }

    byte[] payload = Encoding.ASCII.GetBytes(pendingReply);
    pendingReply = null;
    var reply = new List<byte> { STX };
    reply.AddRange(payload);
    reply.Add(LF);
    reply.Add(ETX);
    if (blockCheck)
    {
        byte check = 0;
        foreach (byte x in reply.Skip(1))
        {
            check ^= x;
        }

        reply.Add(check);
    }

    Write(reply.ToArray());
    // The host acknowledges the data block; the transfer ends with EOT.
    device.ReadByte();
    Write(EOT);
}

bool Fail(int code, string message)
{
    Console.WriteLine($"error {code}: {message}");
    errors.Enqueue((code, message));
    return false;
}

bool HandleCommand(string text)
{
    int space = text.IndexOf(' ');
    string header = space < 0 ? text : text[..space];
    string parameter = space < 0 ? string.Empty : text[(space + 1)..].Trim();

    switch (header)
    {
        case "STAT:OPER?":
            pendingReply = measurementState switch { 1 => "16", 2 => "256", _ => "0" };
            if (measurementState == 1)
            {
                measurementState = 2;
            }

            return true;
        case "FETC?":
            if (measurementState != 2)
            {
                return Fail(-230, "Data stale");
            }

            string? value = Measure();
            if (value is null)
            {
                return Fail(-221, "Settings conflict");
            }

            pendingReply = value;
            return true;
        case ":SYST:ERR?":
            pendingReply = errors.TryDequeue(out var error) ? $"{error.Code},\"{error.Message}\"" : "0,\"No error\"";
            return true;
    }

    if (!knownHeaders.Contains(header))
    {
        return Fail(-113, "Undefined header");
    }

    switch (header)
    {
        case "INIT":
            measurementState = 1;
            return true;
        case "ABOR":
            measurementState = 0;
            return true;
        case "CONF:VOLT":
        case "CONF:CURR":
        case "CONF:TEMP:FRTD":
        case "CONF:TEMP:TCO":
            settings["CONF"] = header;
            settings[header] = parameter;
            measurementState = 0;
            return true;
        case "SOUR:VOLT":
        case "SOUR:CURR":
            {
                string unit = header == "SOUR:VOLT" ? "V" : "A";
                if (ParseValue(parameter) is not (double amount, string suffix) || suffix != unit)
                {
                    return Fail(-224, "Illegal parameter value");
                }

                // With manual range selection the value must fit into the selected range.
                if (settings.GetValueOrDefault(header + ":RANG:AUTO") == "OFF"
                    && ParseValue(settings.GetValueOrDefault(header + ":RANG", string.Empty)) is (double range, _)
                    && Math.Abs(amount) > range)
                {
                    return Fail(-222, "Data out of range");
                }

                break;
            }
        case "SOUR:RES":
        case "SOUR:TCO":
            if (ParseValue(parameter) is null)
            {
                return Fail(-224, "Illegal parameter value");
            }

            break;
    }

    settings[header] = parameter;
    return true;
}

// "1.5 V" -> (1.5, "V")
(double, string)? ParseValue(string parameter)
{
    string[] parts = parameter.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double amount)
        && parts[1] is "V" or "A" or "OHM" or "CEL" or "FAR" or "K")
    {
        return (amount, parts[1]);
    }

    return null;
}

string Format(double amount, string suffix) => amount.ToString("R", CultureInfo.InvariantCulture) + " " + suffix;

double ToCelsius(double amount, string suffix) => suffix switch { "FAR" => (amount - 32) * 5 / 9, "K" => amount - 273.15, _ => amount };

double FromCelsius(double celsius, string suffix) => suffix switch { "FAR" => celsius * 9 / 5 + 32, "K" => celsius + 273.15, _ => celsius };

string UnitSuffix(string unitParameter) => unitParameter switch { "F" => "FAR", "K" => "K", "OHM" => "OHM", _ => "CEL" };

// Measures back what was last sourced, in the unit of the configured measuring function.
string? Measure()
{
    switch (settings.GetValueOrDefault("CONF"))
    {
        case "CONF:VOLT":
            return Format(ParseValue(settings.GetValueOrDefault("SOUR:VOLT", "0 V")) is (double v, _) ? v : 0, "V");
        case "CONF:CURR":
            return Format(ParseValue(settings.GetValueOrDefault("SOUR:CURR", "0 A")) is (double a, _) ? a : 0, "A");
        case "CONF:TEMP:TCO":
            {
                string suffix = UnitSuffix(settings.GetValueOrDefault(":UNIT:TEMP:TCO", "C"));
                if (ParseValue(settings.GetValueOrDefault("SOUR:TCO", "0 CEL")) is not (double t, string sourceSuffix) || sourceSuffix is "V" or "A" or "OHM")
                {
                    return null;
                }

                return Format(FromCelsius(ToCelsius(t, sourceSuffix), suffix), suffix);
            }
        case "CONF:TEMP:FRTD":
            {
                string suffix = UnitSuffix(settings.GetValueOrDefault(":UNIT:TEMP:FRTD", "C"));
                (double r0, double alpha) = settings.GetValueOrDefault("CONF:TEMP:FRTD") switch
                {
                    "NI100" => (100.0, 0.00618),
                    "PT200" => (200.0, 0.00385),
                    "PT500" => (500.0, 0.00385),
                    "PT1000" => (1000.0, 0.00385),
                    _ => (100.0, 0.00385)
                };
                if (ParseValue(settings.GetValueOrDefault("SOUR:RES", "0 CEL")) is not (double source, string sourceSuffix) || sourceSuffix is "V" or "A")
                {
                    return null;
                }

                double celsius = sourceSuffix == "OHM" ? (source / r0 - 1) / alpha : ToCelsius(source, sourceSuffix);
                double ohms = sourceSuffix == "OHM" ? source : r0 * (1 + alpha * celsius);
                return suffix == "OHM" ? Format(ohms, "OHM") : Format(FromCelsius(celsius, suffix), suffix);
            }
        default:
            return null;
    }
}
