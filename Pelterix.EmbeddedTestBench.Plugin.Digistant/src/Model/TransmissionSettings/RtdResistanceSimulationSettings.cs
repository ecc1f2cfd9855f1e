/*
 * Holds settings for simulating an RTD resistance: the resistance value, automatic or manual range
 * with its range value, and whether a lead resistance is applied and its integer value.
 * TransmissionCommands emits a changeover command with a false argument, then both flags, then the
 * optional range and lead-resistance values, with the simulated resistance always last.
 * GetConfiguration and WriteToXml show each optional value only when its flag enables it.
 * InternalEquals, unlike the current settings, compares every field, including the manual range
 * and lead resistance even when their flags say they are not sent. Property setters mark the
 * object dirty and notify only on a real change.
 */
using System;
using UnitsNet;
using System.Text;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using System.Threading;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings
{
    /// <summary>
    /// IsReference preserves shared references in DataContractSerializer graphs, and
    /// deserialization goes through the property setters and their checks, not the constructor.
    /// </summary>
    [DataContract (IsReference = true)]
    public sealed class RtdResistanceSimulationSettings : DigistantTransmissionSettingBase
    {
        private ElectricResistance simulatedResistance;
        private bool automaticRangeSelection;
        /// <summary>
        /// Used only when automaticRangeSelection is false.
        /// </summary>
        private ElectricResistance resistanceTransmissionRange;
        private bool considerLeadResistance;
        /// <summary>
        /// Plain integer with no unit type, unlike the resistance fields; used only when
        /// considerLeadResistance is true.
        /// </summary>
        private int leadResistance;

        [DataMember]
        public ElectricResistance SimulatedResistance
        {
            get => this.simulatedResistance;
            set
            {
                // Validation precedes the change test, so an out-of-range value throws even if it
                // nearly equals the stored resistance.
                ThrowHelper.ThrowOnInvalidResistanceUnit(value);
                ThrowHelper.ThrowOnTransmissionResistanceOutOfRange(value);

                // AlmostEquals applies a tolerance, so a negligible change does not mark the
                // object dirty or raise a notification.
                if (!this.simulatedResistance.AlmostEquals(value))
                {
                    this.simulatedResistance = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        [DataMember]
        public bool AutomaticRangeSelection
        {
            get => this.automaticRangeSelection;
            set
            {
                if (this.automaticRangeSelection != value)
                {
                    this.automaticRangeSelection = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        [DataMember]
        public ElectricResistance ResistanceTransmissionRange
        {
            get => this.resistanceTransmissionRange;
            set
            {
                ThrowHelper.ThrowOnInvalidResistanceUnit(value);
                // Checked against the range-selection limit, which differs from the check applied
                // to SimulatedResistance.
                ThrowHelper.ThrowOnRangeTransmissionResistanceOutOfRange(value);

                if (!this.resistanceTransmissionRange.AlmostEquals(value))
                {
                    this.resistanceTransmissionRange = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        [DataMember]
        public bool ConsiderLeadResistance
        {
            get => this.considerLeadResistance;
            set
            {
                if (this.considerLeadResistance != value)
                {
                    this.considerLeadResistance = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        [DataMember]
        public int LeadResistance
        {
            get => this.leadResistance;
            set
            {
                // Unlike the other setters, the equality test runs first, so assigning the current
                // value returns early without calling the range check.
                if (this.leadResistance == value)
                {
                    return;
                }
                // Reached only for a new value; if the check throws, the stored value, dirty state
                // and notifications are left unchanged.
                ThrowHelper.ThrowOnLeadResistanceOutOfRange(value);

                this.leadResistance = value;
                this.SetDirty();
                this.InvokePropertyChanged();
            }
        }

        /// <inheritdoc />
        public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.Resistance;

        /// <summary>
        /// Every value is checked before any field is assigned, so a failing argument leaves no
        /// half-built instance; CreateDeepCopy reuses this constructor and so revalidates the
        /// copied values.
        /// </summary>
        public RtdResistanceSimulationSettings(ElectricResistance simulatedResistance, bool automaticRangeSelection, ElectricResistance resistanceTransmissionRange, bool considerLeadResistance, int leadResistance)
        {
            ThrowHelper.ThrowOnInvalidResistanceUnit(simulatedResistance, nameof(simulatedResistance));
            ThrowHelper.ThrowOnInvalidResistanceUnit(resistanceTransmissionRange, nameof(resistanceTransmissionRange));

            ThrowHelper.ThrowOnTransmissionResistanceOutOfRange(simulatedResistance, nameof(simulatedResistance));
            ThrowHelper.ThrowOnRangeTransmissionResistanceOutOfRange(resistanceTransmissionRange, nameof(resistanceTransmissionRange));
            // The lead resistance is range-checked here even when considerLeadResistance is false.
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));

            this.simulatedResistance = simulatedResistance;
            this.automaticRangeSelection = automaticRangeSelection;
            this.resistanceTransmissionRange = resistanceTransmissionRange;
            this.considerLeadResistance = considerLeadResistance;
            this.leadResistance = leadResistance;
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommand> TransmissionCommands()
        {
            // Order is important
            yield return new ChangeoverCommand(false);
            // Commands are generated lazily from the fields at enumeration time; both mode flags
            // are always sent before any value they govern.
            yield return new AutomaticRangeSelectionForRtdTransmissionCommand(this.automaticRangeSelection);
            // The lead-resistance flag is sent unconditionally, so turning it off is also
            // transmitted.
            yield return new ConsiderLeadResistanceTransmissionCommand(this.considerLeadResistance);

            // For example, with automatic range off and lead resistance on, the sequence is
            // changeover, auto-range off, lead flag on, manual range, lead resistance, simulated
            // resistance, six commands in all; with both flags in the other state only four are
            // sent.
            if (!this.automaticRangeSelection)
            {
                yield return new SetManualRangeSelectionRtdResistanceCommand(this.resistanceTransmissionRange);
            }
            // Sent only when enabled, after the manual range and before the simulated value.
            if (this.considerLeadResistance)
            {
                yield return new SetLeadResistanceCommand(this.leadResistance);
            }
            // SIMULATED R MUST be last
            yield return new SimulateRtdResistanceCommand(this.simulatedResistance);
        }

        /// <inheritdoc />
        protected override bool InternalEquals(DigistantTransmissionSettingBase? other) => other is RtdResistanceSimulationSettings rtd &&
                                                                                          this.simulatedResistance.AlmostEquals(rtd.simulatedResistance) &&
                                                                                          this.automaticRangeSelection == rtd.automaticRangeSelection &&
                                                                                          this.resistanceTransmissionRange.AlmostEquals(rtd.resistanceTransmissionRange) &&
                                                                                          this.considerLeadResistance == rtd.considerLeadResistance &&
                                                                                          this.leadResistance == rtd.leadResistance;

        /// <inheritdoc />
        protected override string DetailedTransmissionDescription() => string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportSettings_SimulatedResistanceFormat, this.simulatedResistance.ToString(Thread.CurrentThread.CurrentCulture));

        /// <inheritdoc/>
        public override IDigistantTransmissionSetting CreateDeepCopy() => new RtdResistanceSimulationSettings(this.simulatedResistance, this.automaticRangeSelection, this.resistanceTransmissionRange, this.considerLeadResistance, this.leadResistance);

        /// <inheritdoc />
        public override void GetConfiguration(StringBuilder sb)
        {
            // Each "caption: value" pair ends with a newline, giving one line per setting.
            string Caption = "{0}: {1}" + Environment.NewLine;

            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_Function, StringLUT.TransmissionFunction_Resistance);
            // The format string is applied invariantly while the resistance text uses the thread's
            // current culture.
            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_ResistanceValue, this.SimulatedResistance.ToString(Thread.CurrentThread.CurrentCulture));
            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_AutomaticRangeSelection, this.AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No);

            if (!this.AutomaticRangeSelection)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_ResistanceRange, this.ResistanceTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture));
            }

            // The lead-resistance flag is always printed; its value follows only when the flag is
            // set, matching the command sequence.
            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_ConsiderLeadResistance, this.ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No);
            if (this.ConsiderLeadResistance)
            {
                // The integer is formatted with the current culture, so digit grouping or signs
                // follow the locale.
                sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_LeadResistance, this.LeadResistance.ToString(Thread.CurrentThread.CurrentCulture));
            }
        }

        /// <inheritdoc />
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);

            // Cancellation is checked once before writing; afterwards it is left to the exporter
            // through the token passed to each call.
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.SimulatedResistance), StringLUT.ExportSettings_SimulatedResistance, this.SimulatedResistance.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.AutomaticRangeSelection), StringLUT.ExportSettings_AutomaticRangeSelection, this.AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No, cancellationToken);

            // The optional entries follow the same conditions as GetConfiguration, so the export
            // shows only values that would be transmitted.
            if (!this.AutomaticRangeSelection)
            {
                exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.ResistanceTransmissionRange),
                                                                  StringLUT.ManualTransmissionRange,
                                                                  this.ResistanceTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture),
                                                                  cancellationToken);
            }

            // The flag entry is exported unconditionally, and the lead resistance follows only
            // when it is set.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.ConsiderLeadResistance), StringLUT.ConsiderLeadResistance, this.ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No, cancellationToken);
            if (this.ConsiderLeadResistance)
            {
                exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.LeadResistance), StringLUT.LeadResistance, this.LeadResistance.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
            }
        }
    }
}
