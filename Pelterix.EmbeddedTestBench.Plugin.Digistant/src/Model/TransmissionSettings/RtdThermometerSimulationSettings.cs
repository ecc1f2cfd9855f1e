/*
 * Holds the settings for simulating an RTD thermometer on the device and turns them into an
 * ordered command sequence. Each setter validates its input where the code checks it, writes the
 * field only on a real change, then calls SetDirty and raises PropertyChanged. The constructor
 * runs the same checks but writes the fields directly, so building or deserializing an instance
 * neither marks it dirty nor notifies. TransmissionCommands, GetConfiguration and WriteToXml all
 * follow the same two switches. The lead resistance value appears only when ConsiderLeadResistance
 * is set, and the manual range appears only when AutomaticRangeSelection is off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
/// Settings for transmitting the value of an RTD resistance
/// </summary>
[DataContract(IsReference = true)]
public sealed class RtdThermometerSimulationSettings : DigistantTransmissionSettingBase
{
    private RtdType selectedRtdType;
    private bool considerLeadResistance;
    /// <summary>
    /// Stored and compared even while ConsiderLeadResistance is false, so toggling the flag back on
    /// restores the last value.
    /// </summary>
    private int leadResistance;
    private Temperature simulatedTemperature;
    private bool automaticRangeSelection;
    /// <summary>
    /// Kept and included in InternalEquals even when automatic range selection makes the device
    /// ignore it.
    /// </summary>
    private Temperature temperatureTransmissionRange;

    /// <summary>
    /// User selects a supported RtdType, from which the resistance is resolved, which is to be generated
    /// </summary>
    [DataMember]
    public RtdType SelectedRtdType
    {
        get => selectedRtdType;
        set
        {
            // Assigning the current value does nothing, so rebinding the same selection neither
            // marks the settings dirty nor raises PropertyChanged.
            if (selectedRtdType != value)
            {
                selectedRtdType = value;
                SetDirty();
                InvokePropertyChanged(nameof(SelectedRtdType));
            }
        }
    }

    /// <summary>
    /// User may decide to override the cable's resistance value if desired.
    /// </summary>
    [DataMember]
    public bool ConsiderLeadResistance
    {
        get => considerLeadResistance;
        set
        {
            if (considerLeadResistance != value)
            {
                considerLeadResistance = value;
                SetDirty();
                InvokePropertyChanged(nameof(ConsiderLeadResistance));
            }
        }
    }

    /// <summary>
    /// The value to be used for lead resistance. Only used when <see cref="ConsiderLeadResistance" /> is <see langword="true" />.
    /// </summary>
    [DataMember]
    public int LeadResistance
    {
        get => leadResistance;
        set
        {
            // Returning before validation means assigning the value already held never throws,
            // even if the range check would reject it.
            if (leadResistance == value)
            {
                return;
            }

            // The check runs before the assignment, so an out-of-range value throws and leaves the
            // field, dirty state and listeners untouched.
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(value);
            leadResistance = value;
            SetDirty();
            InvokePropertyChanged(nameof(LeadResistance));
        }
    }

    /// <summary>
    /// The value to be simulated on the display
    /// </summary>
    [DataMember]
    public Temperature SimulatedTemperature
    {
        get => simulatedTemperature;
        set
        {
            // Unlike LeadResistance, validation here runs before the change check, so even an
            // equal value must pass the unit check and then the range check.
            ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
            ThrowHelper.ThrowOnTemperatureOutOfRange(value);

            // AlmostEquals is used instead of ==, so a new value that AlmostEquals matches to the
            // stored one is not stored and raises no notification.
            if (!simulatedTemperature.AlmostEquals(value))
            {
                simulatedTemperature = value;
                SetDirty();
                InvokePropertyChanged(nameof(SimulatedTemperature));
            }
        }
    }

    /// <summary>
    /// Automatic range selection can be chosen in order to let the master device select the smallest range for the given <see cref="SimulatedTemperature" />
    /// </summary>
    [DataMember]
    public bool AutomaticRangeSelection
    {
        get => automaticRangeSelection;
        set
        {
            if (automaticRangeSelection != value)
            {
                automaticRangeSelection = value;
                SetDirty();
                InvokePropertyChanged(nameof(AutomaticRangeSelection));
            }
        }
    }

    /// <summary>
    /// The temperature range which is to be used. Only used when <see cref="AutomaticRangeSelection" /> is <see langword="false" />.
    /// </summary>
    [DataMember]
    public Temperature TemperatureTransmissionRange
    {
        get => temperatureTransmissionRange;
        set
        {
            // The same order as SimulatedTemperature applies: unit check, then range check, then
            // the approximate change test.
            ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
            ThrowHelper.ThrowOnTemperatureOutOfRange(value);

            if (!temperatureTransmissionRange.AlmostEquals(value))
            {
                temperatureTransmissionRange = value;
                SetDirty();
                InvokePropertyChanged(nameof(TemperatureTransmissionRange));
            }
        }
    }

    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.TemperatureRtd;

    /// <summary>
    /// Constructor used when reading from file or for deserialization
    /// </summary>
    /// <param name="selectedRtdType">the selected rtd type</param>
    /// <param name="considerLeadResistance">whether to consider lead resistance or not</param>
    /// <param name="leadResistance">value of lead resistance</param>
    /// <param name="simulatedTemperature">value of the simulated temperature</param>
    /// <param name="automaticRangeSelection">is the range to chose for transmission set to automatic <see langword="true" /> or shall be set manually <see langword="false" /></param>
    /// <param name="temperatureTransmissionRange">value of the transmission range</param>
    public RtdThermometerSimulationSettings(RtdType selectedRtdType, bool considerLeadResistance,
        int leadResistance, Temperature simulatedTemperature, bool automaticRangeSelection,
        Temperature temperatureTransmissionRange)
    {
        // All arguments are checked before any field is assigned, and each check gets the
        // parameter name so an exception names the offending argument.
        ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));
        ThrowHelper.ThrowOnInvalidTemperatureUnit(simulatedTemperature, nameof(simulatedTemperature));
        ThrowHelper.ThrowOnInvalidTemperatureUnit(temperatureTransmissionRange, nameof(temperatureTransmissionRange));
        ThrowHelper.ThrowOnTemperatureOutOfRange(simulatedTemperature, nameof(simulatedTemperature));
        ThrowHelper.ThrowOnTemperatureOutOfRange(temperatureTransmissionRange, nameof(temperatureTransmissionRange));

        // The backing fields are set directly rather than through the properties, which skips
        // SetDirty and PropertyChanged during construction.
        this.selectedRtdType = selectedRtdType;
        this.considerLeadResistance = considerLeadResistance;
        this.leadResistance = leadResistance;
        this.simulatedTemperature = simulatedTemperature;
        this.automaticRangeSelection = automaticRangeSelection;
        this.temperatureTransmissionRange = temperatureTransmissionRange;
    }

    /// <inheritdoc />
    protected override IEnumerable<ICommand> TransmissionCommands()
    {
        // The RTD sequence starts with a changeover of false. The thermocouple settings start with
        // true.
        yield return new ChangeoverCommand(false);

        // The lead resistance flag is always sent so the device state matches, but the value
        // follows only when the flag is set.
        yield return new ConsiderLeadResistanceTransmissionCommand(considerLeadResistance);

        if (considerLeadResistance)
        {
            yield return new SetLeadResistanceCommand(leadResistance);
        }

        // The RTD type and the range mode are sent before any temperature, so the device knows how
        // to convert the value when it arrives.
        yield return new RtdMeasurementCommand(selectedRtdType);
        yield return new AutomaticRangeSelectionForRtdTransmissionCommand(automaticRangeSelection);

        // For example, with lead resistance off and automatic range on, the sequence is 5
        // commands: changeover, lead flag, RTD type, range mode, temperature. With lead resistance
        // on and the range set manually it grows to 7.
        if (!automaticRangeSelection)
        {
            yield return new SetManualRangeSelectionRtdTemperatureCommand(temperatureTransmissionRange);
        }

        // The simulated temperature is always the final command, sent after every mode and range
        // command.
        yield return new SimulateRtdTemperatureCommand(simulatedTemperature);
    }

    /// <inheritdoc />
    protected override bool InternalEquals(DigistantTransmissionSettingBase? other) =>
        other is RtdThermometerSimulationSettings setting &&
        (selectedRtdType == setting.selectedRtdType) &&
        (considerLeadResistance == setting.considerLeadResistance) &&
        (leadResistance == setting.leadResistance) &&
        simulatedTemperature.AlmostEquals(setting.simulatedTemperature) &&
        (automaticRangeSelection == setting.automaticRangeSelection) &&
        temperatureTransmissionRange.AlmostEquals(setting.temperatureTransmissionRange);

    /// <inheritdoc />
    protected override string DetailedTransmissionDescription()
    {
        // The current thread culture drives both the localized format string and the temperature
        // text, so the description follows the user's locale.
        return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportSettings_SimulatedTemperatureFormat,
            simulatedTemperature.ToString(Thread.CurrentThread.CurrentCulture));
    }

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        // Copying goes through the public constructor, so the values are revalidated and the copy
        // starts without any dirty marking or notifications.
        return new RtdThermometerSimulationSettings(selectedRtdType, considerLeadResistance, leadResistance, simulatedTemperature,
            automaticRangeSelection, temperatureTransmissionRange);
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        // Only the layout uses the invariant culture; values that need localizing are turned into
        // strings with the current culture before they are passed in.
        var prop = "{0}: {1}" + Environment.NewLine;

        // The lines are written as function, RTD type, temperature, range mode, optional range,
        // lead flag, then optional lead value.
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_Function, StringLUT.TransmissionFunction_TemperatureResistance);
        // The RTD type is passed as the value itself, so its own formatting is used rather than a
        // localized caption.
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_RtdType, SelectedRtdType);
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_SimulatedTemperature, SimulatedTemperature.ToString(Thread.CurrentThread.CurrentCulture));
        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_AutomaticRangeSelection, AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No);

        // The manual range is listed only when it is actually used, which is the same condition
        // TransmissionCommands uses.
        if (!AutomaticRangeSelection)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_TemperatureRange, TemperatureTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture));
        }

        sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_ConsiderLeadResistance, ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No);

        if (ConsiderLeadResistance)
        {
            // The lead resistance is printed only when the flag is set, mirroring the conditional
            // SetLeadResistanceCommand.
            sb.AppendFormat(CultureInfo.InvariantCulture, prop, StringLUT.Settings_LeadResistance, LeadResistance.ToString(Thread.CurrentThread.CurrentCulture));
        }
    }

    /// <inheritdoc />
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters,
        IExporter exporter, CancellationToken cancellationToken)
    {
        // The null checks and the single cancellation check all happen before any entry is
        // written, so a failure here leaves the export untouched.
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);

        cancellationToken.ThrowIfCancellationRequested();

        // Each entry pairs a fixed key with a localized caption. The order differs from
        // GetConfiguration, starting with the temperature and ending with the lead resistance.
        exporter.CreateStepPropertyKeyValueCaptionEntries("SimulatedTemperature", StringLUT.ExportSettings_SimulatedTemperature, SimulatedTemperature.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries("SelectedRtdType", StringLUT.SelectedRtdType, SelectedRtdType.ToString(), cancellationToken);
        exporter.CreateStepPropertyKeyValueCaptionEntries("AutomaticRangeSelection", StringLUT.ExportSettings_AutomaticRangeSelection, AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No, cancellationToken);

        // The same conditions as the command sequence decide which optional entries are exported.
        if (!AutomaticRangeSelection)
        {
            exporter.CreateStepPropertyKeyValueCaptionEntries("TemperatureTransmissionRange", StringLUT.ManualTransmissionRange, TemperatureTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
        }

        exporter.CreateStepPropertyKeyValueCaptionEntries("ConsiderLeadResistance", StringLUT.ConsiderLeadResistance, ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No, cancellationToken);

        if (ConsiderLeadResistance)
        {
            exporter.CreateStepPropertyKeyValueCaptionEntries("LeadResistance", StringLUT.LeadResistance, LeadResistance.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
        }
    }
}
