/*
 * Builds the framed bytes for commands that may carry parameters. The frame is 0x02, the ASCII
 * identifier, the bytes from ParameterBytes, 0x0A and 0x03, followed by one XOR block-check byte
 * when the hardware type asks for it. Subclasses pass only their identifier to the constructor and
 * may override ParameterBytes. The framing itself is sealed, so every derived command shares this
 * layout.
 */
using System;
using System.Linq;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands;

internal abstract class Command : CommandBase, ICommand
{
    private readonly string commandIdentification;

    protected Command(string commandIdentification)
    {
        this.commandIdentification = commandIdentification;
    }

    protected virtual byte[] ParameterBytes()
    {
        return Array.Empty<byte>();
    }

    protected sealed override byte[] GetCommandBytesInternal(IDigistantHardwareType digistantHardware)
    {
        byte[] commandStart = new byte[] { 0x02 };
        byte[] commandIdentificationBytes = ToAsciiBytes(this.commandIdentification);
        byte[] parameterBytes = ParameterBytes();
        byte[] commandEnd = new byte[] { 0x03 };
        byte[] endOfCommandIdentification = new byte[] { 0x0A };
        byte[] blockCheck = Array.Empty<byte>();

        // The check covers every byte after the leading 0x02, in send order: identifier,
        // parameters, 0x0A and 0x03. It excludes the check byte itself.
        if (digistantHardware.BlockCheck)
        {
            byte byteBlockCheck = CalculateBlockCheck(commandIdentificationBytes.Concat(parameterBytes).Concat(endOfCommandIdentification).Concat(commandEnd).ToArray());
            blockCheck = new byte[] { byteBlockCheck };
        }

        return commandStart.Concat(commandIdentificationBytes).Concat(parameterBytes).Concat(endOfCommandIdentification).Concat(commandEnd).Concat(blockCheck).ToArray();
    }
}
