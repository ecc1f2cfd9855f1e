/*
 * Builds a fixed seven-byte polling frame for the addressed hardware. Each address is turned into
 * one ASCII character, and each character is written twice. The letters "po" follow, and the byte
 * 0x05 ends the frame.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using System;
using System.Text;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Common
{
    internal sealed class PollingSupervisorySequence : CommandBase, ICommand
    {
        #region CommandBase implementation

        protected override byte[] GetCommandBytesInternal(IDigistantHardwareType digistantHardware)
        {
            // The length of seven assumes the ASCII text is exactly six bytes. For example, with
            // group character 'A' and user character 'B', the frame is A A B B p o 0x05.
            byte[] rawCommand = new byte[7];

            StringBuilder partialCommand = new();

            char group = GetAsciiCharForAddress(digistantHardware.GroupAddress);
            char user = GetAsciiCharForAddress(digistantHardware.UserAddress);
            partialCommand.Append(group, 2);
            partialCommand.Append(user, 2);
            partialCommand.Append("po");

            byte[] partialCommandBytes = ToAsciiBytes(partialCommand.ToString());

            Array.Copy(partialCommandBytes, rawCommand, partialCommandBytes.Length);
            rawCommand[^1] = 0x05;

            return rawCommand;
        }

        #endregion
    }
}
