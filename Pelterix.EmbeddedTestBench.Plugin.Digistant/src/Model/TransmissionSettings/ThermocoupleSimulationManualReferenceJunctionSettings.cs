using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// Settings for transmitting the value of the resistance case for a temperature one has measured via a thermocouple
/// where the reference junction handling is done manually with a set reference junction temperature and not with an external thermometer
/// </summary>
[DataContract(IsReference = true)]
public sealed class ThermocoupleSimulationManualReferenceJunctionSettings : ThermocoupleSimulationSettingBase
{
    /// <summary>
    /// This field is validated in the constructor only after the base constructor has already
    /// validated the simulating temperature.
    /// </summary>
    private Temperature referenceJunctionTemperature;

    /// <summary>
    /// The value of the manual reference junction temperature
    /// </summary>
    [DataMember]
    public Temperature ReferenceJunctionTemperature
    {
        get => referenceJunctionTemperature;
        set
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
            ThrowHelper.ThrowOnTemperatureOutOfRange(value);

            if (!referenceJunctionTemperature.AlmostEquals(value))
            {
                referenceJunctionTemperature = value;
                SetDirty();
                InvokePropertyChanged(nameof(ReferenceJunctionTemperature));
            }
        }
    }

    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.ThermocoupleSimulationManualReferenceJunction;

    /// <summary>
    /// Constructor used when reading from file or for deserialization
    /// </summary>
    /// <param name="referenceJunctionTemperature">value of the reference junction temperature</param>
    /// <param name="simulatingTemperature">value of the simulating temperature</param>
    /// <param name="thermocoupleModel">used thermocouple model</param>
    public ThermocoupleSimulationManualReferenceJunctionSettings(Temperature referenceJunctionTemperature, Temperature simulatingTemperature, ThermocoupleModel thermocoupleModel) : base(simulatingTemperature, thermocoupleModel)
    {
        // The base constructor runs first, so an invalid simulating temperature is reported before
        // an invalid reference temperature.
        ThrowHelper.ThrowOnInvalidTemperatureUnit(referenceJunctionTemperature, nameof(referenceJunctionTemperature));
        ThrowHelper.ThrowOnTemperatureOutOfRange(referenceJunctionTemperature, nameof(referenceJunctionTemperature));

        this.referenceJunctionTemperature = referenceJunctionTemperature;
    }

    /// <inheritdoc />
    protected override IEnumerable<ICommand> AdditionalTransmissionSettingsCommands()
    {
        // This command is placed between the thermocouple model switch and the simulate command in
        // the base sequence.
        yield return new SetReferenceJunctionTemperatureForTransmissionCommand(referenceJunctionTemperature);
    }

    /// <inheritdoc />
    protected override bool InternalEquals(DigistantTransmissionSettingBase? other) =>
        other is ThermocoupleSimulationManualReferenceJunctionSettings setting &&
        base.InternalEquals(setting) &&
        referenceJunctionTemperature.AlmostEquals(setting.referenceJunctionTemperature);

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        // Constructor arguments are ordered with the reference temperature first, then the
        // simulating temperature.
        return new ThermocoupleSimulationManualReferenceJunctionSettings(referenceJunctionTemperature, SimulatingTemperature, ThermocoupleModel);
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        var prop = "{0}: {1}" + Environment.NewLine;

        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_Function, StringLUT.TransmissionFunction_ManualReference);
        // The temperature is passed without calling ToString, so its format comes from its own
        // default formatting and not the current culture.
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_ReferenceTemperature, ReferenceJunctionTemperature);

        base.GetConfiguration(sb);
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters,
        IExporter exporter, CancellationToken cancellationToken)
    {
        // The base entries come first, so the reference junction temperature is always the last
        // entry exported.
        base.WriteToXml(decider, parameters, exporter, cancellationToken);

        exporter.CreateStepPropertyKeyValueCaptionEntries("ReferenceJunctionTemperature", StringLUT.ReferenceJunctionTemperature, ReferenceJunctionTemperature.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
    }
}
