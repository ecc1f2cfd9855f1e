/*
 * Sends SOUR:CURR:RANG:AUTO with " ON" when automaticRangeSelection is true and " OFF" otherwise.
 * The flag is fixed at construction, so each instance always produces the same frame.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class AutomaticRangeSelectionForCurrentTransmissionCommand : Command
{
    private readonly bool automaticRangeSelection;

    public AutomaticRangeSelectionForCurrentTransmissionCommand(bool automaticRangeSelection) : base("SOUR:CURR:RANG:AUTO")
    {
        this.automaticRangeSelection = automaticRangeSelection;
    }

    protected override byte[] ParameterBytes()
    {
        if (this.automaticRangeSelection)
        {
            return ToAsciiBytes(" ON");
        }

        return ToAsciiBytes(" OFF");
    }
}
