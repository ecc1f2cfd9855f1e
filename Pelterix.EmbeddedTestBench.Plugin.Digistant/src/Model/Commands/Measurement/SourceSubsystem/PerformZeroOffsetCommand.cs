/*
 * Sends SOUR:CORR:COLL with " ON" when performZeroOffset is true and " OFF" otherwise. The flag is
 * readonly, so the frame never changes after construction.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class PerformZeroOffsetCommand : Command
{
    private readonly bool performZeroOffset;

    public PerformZeroOffsetCommand(bool performZeroOffset) : base("SOUR:CORR:COLL")
    {
        this.performZeroOffset = performZeroOffset;
    }

    protected override byte[] ParameterBytes()
    {
        if (this.performZeroOffset)
        {
            return ToAsciiBytes(" ON");
        }

        return ToAsciiBytes(" OFF");
    }
}
