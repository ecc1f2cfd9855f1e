using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// Settings for transmitting the value of the resistance case for a temperature one has measured via a thermocouple
/// </summary>
[DataContract(IsReference = true)]
public sealed class ThermocoupleSimulationSettings : ThermocoupleSimulationSettingBase
{
    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.ThermocoupleSimulationWithoutReferenceJunction;

    /// <summary>
    /// Constructor used when reading from file or for deserialization
    /// </summary>
    /// <param name="simulatingTemperature">value of the simulating temperature</param>
    /// <param name="thermocoupleModel">used thermocouple model</param>
    public ThermocoupleSimulationSettings(Temperature simulatingTemperature, ThermocoupleModel thermocoupleModel) : base(simulatingTemperature, thermocoupleModel)
    {
    }

    /// <inheritdoc />
    protected override bool InternalEquals(DigistantTransmissionSettingBase? other) =>
        other is ThermocoupleSimulationSettings settings &&
        base.InternalEquals(settings);

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        return new ThermocoupleSimulationSettings(SimulatingTemperature, ThermocoupleModel);
    }
}
