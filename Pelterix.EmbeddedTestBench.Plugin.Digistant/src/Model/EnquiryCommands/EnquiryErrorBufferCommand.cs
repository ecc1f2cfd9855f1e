/*
 * Queries :SYST:ERR? and decodes the reply with ErrorBufferContentParser.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class EnquiryErrorBufferCommand : EnquiryCommandBase<ErrorBufferContent>
{
    public EnquiryErrorBufferCommand() : base(":SYST:ERR?", new ErrorBufferContentParser())
    {
    }
}
