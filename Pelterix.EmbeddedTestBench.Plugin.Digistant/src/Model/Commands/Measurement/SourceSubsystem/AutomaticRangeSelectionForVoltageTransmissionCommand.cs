/*
 * Sends SOUR:VOLT:RANG:AUTO with " ON" when automaticRangeSelection is true and " OFF" otherwise.
 * The flag is fixed at construction, so each instance always produces the same frame.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class AutomaticRangeSelectionForVoltageTransmissionCommand : Command
{
    private readonly bool automaticRangeSelection;

    public AutomaticRangeSelectionForVoltageTransmissionCommand(bool automaticRangeSelection) : base("SOUR:VOLT:RANG:AUTO")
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
