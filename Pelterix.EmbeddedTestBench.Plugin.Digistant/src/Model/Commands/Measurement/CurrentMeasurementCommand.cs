/*
 * Parameterless command whose frame carries only the identifier CONF:CURR.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

internal sealed class CurrentMeasurementCommand : Command
{
    public CurrentMeasurementCommand() : base("CONF:CURR")
    {
    }
}
