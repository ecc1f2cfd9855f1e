// Stand-in for the Keysight 34970A data acquisition / switch unit with multiplexer modules, as
// driven by the KeySight plugin (part 005) over RS-232. It opens the far end of a serial line
// (e.g. one end of a socat pty pair), keeps which channels are closed from the
// "ROUT:OPEN (@101,102)" and "ROUT:CLOS (@103)" commands it receives, and answers
// "ROUT:CLOS? (@101,102,103)" with one value per requested channel in request order
// ("0,0,1" + newline; 1 = closed, 0 = open). Every channel starts open, as after a reset of the
// real unit. Other lines are ignored.
//
// Usage: Mux34970AStandIn <serial device>, e.g. Mux34970AStandIn /tmp/ttyMUXDEV

using System.Text;

if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: Mux34970AStandIn <serial device>");
    return 2;
}

var closedChannels = new HashSet<string>(StringComparer.Ordinal);

using var device = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
using var reader = new StreamReader(device, Encoding.ASCII);

Console.WriteLine("34970A stand-in listening on " + args[0]);

string? line;
while ((line = reader.ReadLine()) != null)
{
    // The host may end lines with CR LF; XON/XOFF bytes are not part of the command.
    string command = line.Trim().Trim('\u0011', '\u0013').Trim();
    if (command.Length == 0)
    {
        continue;
    }

    Console.WriteLine("<- " + command);

    int listStart = command.IndexOf("(@", StringComparison.Ordinal);
    int listEnd = command.LastIndexOf(')');
    if (listStart < 0 || listEnd < listStart)
    {
        continue;
    }

    string header = command[..listStart].Trim().ToUpperInvariant();
    string[] channels = command[(listStart + 2)..listEnd]
        .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    switch (header)
    {
        case "ROUT:OPEN":
            closedChannels.ExceptWith(channels);
            break;

        case "ROUT:CLOS":
            closedChannels.UnionWith(channels);
            break;

        case "ROUT:CLOS?":
            string answer = string.Join(",", channels.Select(channel => closedChannels.Contains(channel) ? "1" : "0"));
            byte[] bytes = Encoding.ASCII.GetBytes(answer + "\n");
            device.Write(bytes, 0, bytes.Length);
            device.Flush();
            Console.WriteLine("-> " + answer);
            break;
    }
}

return 0;
