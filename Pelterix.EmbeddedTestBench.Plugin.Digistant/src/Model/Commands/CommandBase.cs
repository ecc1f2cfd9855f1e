/*
 * Holds the shared helpers for outgoing frames: ASCII encoding, XOR block checks and a hex digit
 * for an address. GetCommandBytes rejects a null hardware type and then hands off to the subclass
 * framing.
 */
using System;
using System.Text;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands;

internal abstract class CommandBase:ICommandBase
{
    protected abstract byte[] GetCommandBytesInternal(IDigistantHardwareType digistantHardware);

    protected static char GetAsciiCharForAddress(int address)
    {
        // BitConverter gives two upper-case hex digits, which are lowered, and index 1 keeps only
        // the low digit. For example, 10 gives "0A", then "0a", then 'a'; 26 gives "1A" and also
        // 'a'.
        return BitConverter.ToString(new[] { (byte)address }).ToLowerInvariant()[1];
    }

    protected static byte[] ToAsciiBytes(string text)
    {
        return Encoding.ASCII.GetBytes(text);
    }

    protected static byte CalculateBlockCheck(byte[] bytes)
    {
        byte sum = 0;
        // Running XOR of all bytes, so an empty array yields 0. For "INIT" plus 0x0A and 0x03 the
        // value is 0x49^0x4E^0x49^0x54^0x0A^0x03 = 0x13.
        foreach (byte currentByte in bytes)
        {
            sum ^= currentByte;
        }

        return sum;
    }

    public byte[] GetCommandBytes(IDigistantHardwareType digistantHardware)
    {
        if (digistantHardware is null)
        {
            throw new ArgumentNullException(nameof(digistantHardware));
        }

        return this.GetCommandBytesInternal(digistantHardware);
    }
}
