namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

/// <summary>
/// Configures a voltage measurement. It has no parameters.
/// </summary>
internal sealed class VoltageMeasurementCommand : Command
{
    public VoltageMeasurementCommand() : base("CONF:VOLT")
    {
    }
}
