/*
 * Sends ":INST:NSEL" with " 1" when measurementMode is true and " 0" otherwise. The leading space
 * separates the value from the identifier inside the frame.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class ChangeoverCommand : Command
{
    private readonly bool measurementMode;

    public ChangeoverCommand(bool measurementMode) : base(":INST:NSEL")
    {
        this.measurementMode = measurementMode;
    }

    protected override byte[] ParameterBytes()
    {
        if(this.measurementMode)
        {
            return ToAsciiBytes(" 1");
        }

        return ToAsciiBytes(" 0");
    }
}
