/*
 * Parameterless command whose frame carries only the identifier ABOR.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class StopMeasurementCommand : Command
{
    public StopMeasurementCommand() : base("ABOR")
    {
    }
}
