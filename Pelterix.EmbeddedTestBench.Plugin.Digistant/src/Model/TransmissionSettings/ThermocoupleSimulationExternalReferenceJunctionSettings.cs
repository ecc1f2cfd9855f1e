using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// Settings for transmitting the value of the resistance case for a temperature one has measured via a thermocouple
/// where the reference junction handling is done automatically via an external thermometer
/// </summary>
[DataContract(IsReference = true)]
public sealed class ThermocoupleSimulationExternalReferenceJunctionSettings : ThermocoupleSimulationSettingBase
{
    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.ThermocoupleSimulationExternalReferenceJunction;

    /// <summary>
    /// Constructor used when reading from file or for deserialization
    /// </summary>
    /// <param name="simulatingTemperature">value of the simulating temperature</param>
    /// <param name="thermocoupleModel">used thermocouple model</param>
    public ThermocoupleSimulationExternalReferenceJunctionSettings(Temperature simulatingTemperature, ThermocoupleModel thermocoupleModel) : base(simulatingTemperature, thermocoupleModel)
    {
    }

    /// <inheritdoc />
    protected override bool InternalEquals(DigistantTransmissionSettingBase? other) =>
        other is ThermocoupleSimulationExternalReferenceJunctionSettings settings &&
        base.InternalEquals(settings);

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        // The copy is built through the base constructor, so it gets the same validation of the
        // simulating temperature.
        return new ThermocoupleSimulationExternalReferenceJunctionSettings(SimulatingTemperature, ThermocoupleModel);
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        var prop = "{0}: {1}" + Environment.NewLine;

        // The function line is written before the base class adds the temperature and thermocouple
        // type lines.
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_Function, StringLUT.TransmissionFunction_ExternalThermocouple);

        base.GetConfiguration(sb);
    }
}
