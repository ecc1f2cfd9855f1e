/*
 * Sends SOUR:RES:RANG:AUTO with " ON" for true and " OFF" for false. The flag is set once in the
 * constructor, so every frame built from an instance is identical.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class AutomaticRangeSelectionForRtdTransmissionCommand : Command
{
    private readonly bool automaticRangeSelection;

    public AutomaticRangeSelectionForRtdTransmissionCommand(bool automaticRangeSelection) : base("SOUR:RES:RANG:AUTO")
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
