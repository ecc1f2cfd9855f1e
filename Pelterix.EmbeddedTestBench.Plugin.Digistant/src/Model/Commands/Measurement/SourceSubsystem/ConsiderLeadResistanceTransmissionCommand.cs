/*
 * Sends SOUR:CORR:OFFS:STAT with " ON" when considerLeadResistance is true and " OFF" otherwise.
 * The readonly flag means each instance always yields the same parameter bytes.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class ConsiderLeadResistanceTransmissionCommand : Command
{
    private readonly bool considerLeadResistance;

    public ConsiderLeadResistanceTransmissionCommand(bool considerLeadResistance) : base("SOUR:CORR:OFFS:STAT")
    {
        this.considerLeadResistance = considerLeadResistance;
    }

    protected override byte[] ParameterBytes()
    {
        if (this.considerLeadResistance)
        {
            return ToAsciiBytes(" ON");
        }

        return ToAsciiBytes(" OFF");
    }
}
