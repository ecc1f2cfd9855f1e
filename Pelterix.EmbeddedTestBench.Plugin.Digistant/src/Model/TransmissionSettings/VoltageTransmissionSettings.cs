using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System.Globalization;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;

/// <summary>
///     Channel Function: Voltage Transmission
/// </summary>
[DataContract(IsReference = true)]
public sealed class VoltageTransmissionSettings : DigistantTransmissionSettingBase
{
    private ElectricPotential outputVoltage;
    private bool performZeroOffset;
    private bool automaticRangeSelection;
    /// <summary>
    /// The range is kept even while automatic range selection is on, so it comes back when manual
    /// selection is chosen again.
    /// </summary>
    private ElectricPotential voltageTransmissionRange;

    /// <summary>
    /// Gets or sets the output voltage value.
    /// </summary>
    [DataMember]
    public ElectricPotential OutputVoltage
    {
        get => outputVoltage;
        set
        {
            // The range check runs before the change test, so an out-of-range value always throws.
            value.ThrowOnTransmissionVoltageOutOfRange();

            if (!outputVoltage.AlmostEquals(value))
            {
                outputVoltage = value;
                SetDirty();

                InvokePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to perform a zero offset.
    /// </summary>
    [DataMember]
    public bool PerformZeroOffset
    {
        get => performZeroOffset;
        set
        {
            if (performZeroOffset != value)
            {
                performZeroOffset = value;
                SetDirty();

                InvokePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the range selection is performed automatically.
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

                InvokePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the transmission range.
    /// </summary>
    [DataMember]
    public ElectricPotential VoltageTransmissionRange
    {
        get => voltageTransmissionRange;
        set
        {
            // This uses a separate range check from the one for the output voltage.
            value.ThrowOnRangeTransmissionVoltageOutOfRange();

            if (!voltageTransmissionRange.AlmostEquals(value))
            {
                voltageTransmissionRange = value;
                SetDirty();

                InvokePropertyChanged();
            }
        }
    }

    /// <inheritdoc />
    public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.Voltage;
        
    /// <summary>
    ///     Initializes a new instance of the class
    /// </summary>
    public VoltageTransmissionSettings(ElectricPotential outputVoltage, bool performZeroOffset, bool automaticRangeSelection, ElectricPotential voltageTransmissionRange)
    {
        // Both voltages are checked before any field is assigned, so a failed check never leaves a
        // partly built instance.
        outputVoltage.ThrowOnTransmissionVoltageOutOfRange();
        voltageTransmissionRange.ThrowOnRangeTransmissionVoltageOutOfRange();

        this.outputVoltage = outputVoltage;
        this.performZeroOffset = performZeroOffset;
        this.automaticRangeSelection = automaticRangeSelection;
        this.voltageTransmissionRange = voltageTransmissionRange;
    }

    /// <inheritdoc />
    protected override IEnumerable<ICommand> TransmissionCommands() 
    {
        // The commands are sent in this order: channel, zero offset, range mode, optional manual
        // range, then the output voltage last.
        yield return new ChangeoverCommand(false); // Means: This is not ChannelB.

        // Zero offset command only for Voltage
        yield return new PerformZeroOffsetCommand(performZeroOffset);

        yield return new AutomaticRangeSelectionForVoltageTransmissionCommand(automaticRangeSelection);

        // The manual range command is sent only when automatic selection is off; otherwise the
        // stored range is never sent to the device.
        if (!automaticRangeSelection)
        {
            yield return new SetManualRangeSelectionVoltageCommand(voltageTransmissionRange);
        }

        // Additional only needed for Voltage
        yield return new OutputVoltageCommand(outputVoltage);
    }

    /// <inheritdoc />
    protected override bool InternalEquals([AllowNull] DigistantTransmissionSettingBase other)
    {
        // PerformZeroOffset is not part of equality, so two settings that differ only in it
        // compare equal.
        if (other is VoltageTransmissionSettings vtsb)
        {
            // The range is compared only when this instance uses manual selection; the automatic
            // flag is compared in both branches, so a mismatch there still returns false.
            if (!automaticRangeSelection) // If automatic range selection is true, then we don't need to check the voltage range parameter.
            {
                return outputVoltage.AlmostEquals(vtsb.outputVoltage) && automaticRangeSelection == vtsb.automaticRangeSelection && voltageTransmissionRange.AlmostEquals(vtsb.voltageTransmissionRange);
            }
            else
            {
                return outputVoltage.AlmostEquals(vtsb.outputVoltage) && automaticRangeSelection == vtsb.automaticRangeSelection;
            }
        }
        else
        {
            return false;
        }
    }

    /// <inheritdoc />
    protected override string DetailedTransmissionDescription()
    {
        // Only the output voltage appears in this description; the range and zero offset do not.
        return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportSettings_VoltageFormat, outputVoltage.ToString(Thread.CurrentThread.CurrentCulture));
    }

    /// <inheritdoc />
    public override IDigistantTransmissionSetting CreateDeepCopy()
    {
        return new VoltageTransmissionSettings(outputVoltage, performZeroOffset, automaticRangeSelection, voltageTransmissionRange);
    }

    /// <inheritdoc />
    public override void GetConfiguration(StringBuilder sb)
    {
        string format = "{0}: {1}" + Environment.NewLine;

        // Add ChannelFunction to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_Function, StringLUT.TransmissionFunction_Voltage);

        // Add Output voltage to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_OutputVoltage, OutputVoltage.ToString(Thread.CurrentThread.CurrentCulture));

        // Add Automatic range selection to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_AutomaticRangeSelection, AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No);

        // The range line is left out when automatic selection is on, which matches the command
        // list that skips the manual range.
        if (!automaticRangeSelection) // If automatic range selection is true, then we don't need to check the voltage range parameter.
        {
            // Add Voltage Range to the string builder.
            sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.Settings_VoltageRange, VoltageTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture));
        }

        // Add Perform zero offset to the string builder.
        sb.AppendFormat(CultureInfo.InvariantCulture, format, StringLUT.ExportSettings_PerformZeroOffset, PerformZeroOffset ? StringLUT.Yes : StringLUT.No);
    }
}
