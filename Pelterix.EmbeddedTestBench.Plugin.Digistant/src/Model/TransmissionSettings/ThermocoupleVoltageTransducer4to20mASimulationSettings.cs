using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
///     Channel Function: Thermocouple simulation 4 - 20 mA
/// </summary>
[DataContract(IsReference = true)]
public sealed class ThermocoupleVoltageTransducer4to20mASimulationSettings : ThermocoupleSimulationSettingBase
{
    /// <summary>
    /// Min and max are validated each on their own, so nothing here keeps the minimum below the
    /// maximum.
    /// </summary>
    private Temperature minimumTemperature;
    private Temperature maximumTemperature;

    /// <summary>
    /// Gets or sets the minimum temperature for the thermocouple simulation range.
    /// </summary>
    [DataMember]
    public Temperature MinimumTemperature
    {
        get => minimumTemperature;
        set
        {
            // Unit and range are checked before the change test, so an invalid value always
            // throws, even when it is almost equal to the stored one.
            value.ThrowOnInvalidTemperatureUnit();
            value.ThrowOnTemperatureOutOfRange();

            // AlmostEquals is used so that small floating-point differences neither mark the
            // setting dirty nor raise a change notification.
            if (!minimumTemperature.AlmostEquals(value))
            {
                minimumTemperature = value;
                // SetDirty runs before the notification, so listeners already see the setting as
                // dirty.
                SetDirty();

                InvokePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the maximum temperature for the thermocouple simulation range.
    /// </summary>
    [DataMember]
    public Temperature MaximumTemperature
    {
        get => maximumTemperature;
        set
        {
            value.ThrowOnInvalidTemperatureUnit();
            value.ThrowOnTemperatureOutOfRange();

            if (!maximumTemperature.AlmostEquals(value))
            {
                maximumTemperature = value;
                SetDirty();

                InvokePropertyChanged();
            }
        }
    }

    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.ThermocoupleSimulation4to20mA;

    /// <summary>
    ///     Initializes a new instance of the class
    /// </summary>
    /// <param name="minimumTemperature">The minimum temperature the 4 - 20 mA transducer simulation of the DIGISTANT can handle.</param>
    /// <param name="maximumTemperature">The maximum temperature the 4 - 20 mA transducer simulation of the DIGISTANT can handle.</param>
    /// <param name="simulatingTemperature">The temperature which shall be simulated.</param>
    /// <param name="thermocoupleModel">The model of the thermocouple.</param>
    public ThermocoupleVoltageTransducer4to20mASimulationSettings(Temperature minimumTemperature, Temperature maximumTemperature, Temperature simulatingTemperature, ThermocoupleModel thermocoupleModel)
        : base(simulatingTemperature, thermocoupleModel)
    {
        // The base constructor has already run with the simulating temperature; the range values
        // are checked here before either field is assigned.
        minimumTemperature.ThrowOnInvalidTemperatureUnit();
        maximumTemperature.ThrowOnInvalidTemperatureUnit();
        minimumTemperature.ThrowOnTemperatureOutOfRange();
        maximumTemperature.ThrowOnTemperatureOutOfRange();

        this.minimumTemperature = minimumTemperature;
        this.maximumTemperature = maximumTemperature;
    }

    /// <inheritdoc />
    protected override IEnumerable<ICommand> AdditionalTransmissionSettingsCommands()
    {
        // These commands are the 4 - 20 mA variants and must not be mixed with the 0 - 20 mA
        // commands; min is sent before max.
        yield return new SetMinThermocoupleTemperatureTransmission4to20mACommand(minimumTemperature);
        yield return new SetMaxThermocoupleTemperatureTransmission4to20mACommand(maximumTemperature);
    }

    /// <inheritdoc />
    protected override bool InternalEquals([AllowNull] DigistantTransmissionSettingBase other)
    {
        // Equality uses the same tolerance as the setters, so two settings the setters treat as
        // unchanged also compare equal.
        return other is ThermocoupleVoltageTransducer4to20mASimulationSettings dtsb
               && base.InternalEquals(dtsb)
               && minimumTemperature.AlmostEquals(dtsb.minimumTemperature)
               && maximumTemperature.AlmostEquals(dtsb.maximumTemperature);
    }

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        // Going through the constructor means the copy passes the same unit and range checks as a
        // new instance.
        return new ThermocoupleVoltageTransducer4to20mASimulationSettings(minimumTemperature, maximumTemperature, SimulatingTemperature, ThermocoupleModel);
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        // The invariant culture only affects the format string; the temperatures are formatted
        // through their own ToString with that provider.
        string format = "{0}: {1}" + Environment.NewLine;
        
        // Add ChannelFunction to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_Function, StringLUT.TransmissionFunction_Transducer4_20);

        // Add Min Temperature to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_TemperatureMin, MinimumTemperature);

        // Add Max Temperature to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_TemperatureMax, MaximumTemperature);

        // Add Transducer Temperature to the string builder.
        base.GetConfiguration(sb);
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        // The base entries are written first, so the min and max entries always follow them in the
        // export.
        base.WriteToXml(decider, parameters, exporter, cancellationToken);

        // The export uses the current thread culture, so the same value can read differently on
        // another machine; the summary above uses the invariant culture instead.
        exporter.CreateStepPropertyKeyValueCaptionEntries("MinimumTemperature", StringLUT.MinimumTemperature, MinimumTemperature.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries("MaximumTemperature", StringLUT.MaximumTemperature, MaximumTemperature.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
    }
}
