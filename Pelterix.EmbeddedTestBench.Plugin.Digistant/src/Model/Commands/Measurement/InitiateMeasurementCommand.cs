/*
 * Parameterless command whose frame carries only the identifier INIT.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class InitiateMeasurementCommand : Command
{
    public InitiateMeasurementCommand() : base("INIT")
    {
    }
}
