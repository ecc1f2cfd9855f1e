/*
 * Frames query commands that carry no parameters and pairs each query with the parser for its
 * reply. The frame is 0x02, the ASCII identifier, 0x0A and 0x03, plus an optional XOR check byte.
 * Callers send the bytes and then decode the reply through GetResponseParser.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal abstract class EnquiryCommandBase<T> : CommandBase, IEnquiryCommand<T>
{
    private readonly string commandIdentification;
    private readonly IEnquiryResponseParser<T> enquiryResponseParser;

    [SuppressMessage("ReSharper", "SuggestBaseTypeForParameterInConstructor")]
    protected EnquiryCommandBase(string commandIdentification,
        [DisallowNull] IEnquiryResponseParser<T> enquiryResponseParser)
    {
        this.commandIdentification = commandIdentification;

        this.enquiryResponseParser = enquiryResponseParser;
    }

    protected sealed override byte[] GetCommandBytesInternal(IDigistantHardwareType digistantHardware)
    {
        byte[] commandStart = new byte[] { 0x02 };
        byte[] commandIdentificationBytes = ToAsciiBytes(this.commandIdentification);
        byte[] endOfCommandIdentification = new byte[] { 0x0A };
        byte[] commandEnd = new byte[] { 0x03 };
        byte[] blockCheck = Array.Empty<byte>();

        if (digistantHardware.BlockCheck)
        {
            // With no parameter section, the check covers only the identifier, 0x0A and 0x03,
            // matching the order in which those bytes are sent.
            byte byteBlockCheck = CalculateBlockCheck(commandIdentificationBytes.Concat(endOfCommandIdentification).Concat(commandEnd).ToArray());
            blockCheck = new byte[] { byteBlockCheck };
        }

        return commandStart.Concat(commandIdentificationBytes).Concat(endOfCommandIdentification).Concat(commandEnd).Concat(blockCheck).ToArray();
    }

    public IEnquiryResponseParser<T> GetResponseParser()
    {
        return this.enquiryResponseParser;
    }
}
