/*
 * Holds the settings for having the instrument output a current: the output value, whether range
 * selection is automatic, and a manual range. TransmissionCommands turns them into an ordered
 * command sequence, starting with a changeover command with a false argument, then the range
 * choice, then the output value. GetConfiguration and WriteToXml render the same fields as text
 * lines and export entries, and both leave out the manual range when automatic range selection is
 * on. InternalEquals also ignores the manual range in that case, so two automatic-range settings
 * that differ only in their stored range compare equal.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using UnitsNet;
using System.Text;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using System.Threading;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings
{
    /// <summary>
    /// IsReference keeps object identity when serialized with DataContractSerializer, and because
    /// the data members are the properties, deserialization assigns values through their setters
    /// and checks rather than the constructor.
    /// </summary>
    [DataContract (IsReference = true)]
    public sealed class CurrentTransmissionSettings : DigistantTransmissionSettingBase
    {
        private ElectricCurrent outputCurrent;
        private bool automaticRangeSelection;
        /// <summary>
        /// Only read when automaticRangeSelection is false: sent as a command, printed and exported
        /// in that case alone.
        /// </summary>
        private ElectricCurrent currentTransmissionRange;

        [DataMember]
        public ElectricCurrent OutputCurrent
        {
            get => this.outputCurrent;
            set
            {
                // Both checks run before the change test, so a value that fails them throws even
                // if it almost equals the stored one.
                ThrowHelper.ThrowOnInvalidCurrentUnit(value);
                ThrowHelper.ThrowOnTransmissionCurrentOutOfRange(value);

                // AlmostEquals tolerates tiny differences, so re-setting a nearly identical
                // current neither marks the object dirty nor raises a change notification.
                if (!this.outputCurrent.AlmostEquals(value))
                {
                    this.outputCurrent = value;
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
                // Only a real change marks the object dirty and notifies, so assigning the same
                // flag again has no side effects.
                if (this.automaticRangeSelection != value)
                {
                    this.automaticRangeSelection = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        [DataMember]
        public ElectricCurrent CurrentTransmissionRange
        {
            get => this.currentTransmissionRange;
            set
            {
                // Validated against the range-specific limit, not the output-current limit used
                // for OutputCurrent.
                ThrowHelper.ThrowOnInvalidCurrentUnit(value);
                ThrowHelper.ThrowOnRangeTransmissionCurrentOutOfRange(value);

                if (!this.currentTransmissionRange.AlmostEquals(value))
                {
                    this.currentTransmissionRange = value;
                    this.SetDirty();
                    this.InvokePropertyChanged();
                }
            }
        }

        /// <inheritdoc />
        public override DigistantTransmissionFunction RepresentingFunction => DigistantTransmissionFunction.Current;

        /// <summary>
        /// Fields are assigned directly after validation, so a new instance, including one made by
        /// CreateDeepCopy, starts without SetDirty or a property-changed call.
        /// </summary>
        public CurrentTransmissionSettings(ElectricCurrent outputCurrent, bool automaticRangeSelection, ElectricCurrent currentTransmissionRange)
        {
            ThrowHelper.ThrowOnInvalidCurrentUnit(outputCurrent, nameof(outputCurrent));
            ThrowHelper.ThrowOnInvalidCurrentUnit(currentTransmissionRange, nameof(currentTransmissionRange));

            ThrowHelper.ThrowOnTransmissionCurrentOutOfRange(outputCurrent, nameof(outputCurrent));
            ThrowHelper.ThrowOnRangeTransmissionCurrentOutOfRange(currentTransmissionRange, nameof(currentTransmissionRange));

            this.outputCurrent = outputCurrent;
            this.automaticRangeSelection = automaticRangeSelection;
            this.currentTransmissionRange = currentTransmissionRange;
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommand> TransmissionCommands()
        {
            // Order is important
            yield return new ChangeoverCommand(false);
            // Commands are produced lazily, so field values are read when the sequence is
            // enumerated, not when TransmissionCommands is called. For example, with automatic
            // range off it yields changeover, auto-range off, manual range, output current; with
            // it on, the manual range step is skipped.
            yield return new AutomaticRangeSelectionForCurrentTransmissionCommand(this.automaticRangeSelection);
            if (!this.automaticRangeSelection)
            {
                yield return new SetManualRangeSelectionCurrentCommand(this.currentTransmissionRange);
            }
            // Output current comes last, after the range has been configured.
            yield return new OutputCurrentCommand(this.outputCurrent);
        }

        /// <inheritdoc />
        protected override bool InternalEquals(DigistantTransmissionSettingBase? other) => other is CurrentTransmissionSettings current &&
                                                                                           (!this.automaticRangeSelection
                                                                                            ? this.outputCurrent.AlmostEquals(current.outputCurrent) &&
                                                                                              this.automaticRangeSelection == current.automaticRangeSelection &&
                                                                                              this.currentTransmissionRange.AlmostEquals(current.currentTransmissionRange)
                                                                                            : this.outputCurrent.AlmostEquals(current.outputCurrent) &&
                                                                                              this.automaticRangeSelection == current.automaticRangeSelection);

        /// <inheritdoc />
        protected override string DetailedTransmissionDescription() => string.Format(Thread.CurrentThread.CurrentCulture,
                                                                                     StringLUT.ExportSettings_CurrentFormat,
                                                                                     this.outputCurrent.ToString(Thread.CurrentThread.CurrentCulture));

        /// <inheritdoc/>
        public override IDigistantTransmissionSetting CreateDeepCopy() => new CurrentTransmissionSettings(this.outputCurrent, this.automaticRangeSelection, this.currentTransmissionRange);

        /// <inheritdoc />
        public override void GetConfiguration(StringBuilder sb)
        {
            // Built per call; the appended newline ends each "caption: value" pair on its own
            // line.
            string Caption = "{0}: {1}" + Environment.NewLine;

            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_Function, StringLUT.TransmissionFunction_Current);
            // The format string is applied invariantly, but the current is formatted with the
            // current thread culture, so decimal separators follow the user's locale.
            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_OutputCurrent, this.OutputCurrent.ToString(Thread.CurrentThread.CurrentCulture));
            sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_AutomaticRangeSelection, this.AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No);

            // Matches the command sequence: a manual range is listed only when it would actually
            // be sent.
            if (!this.automaticRangeSelection)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, Caption, StringLUT.Settings_CurrentRange, this.CurrentTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture));
            }
        }

        /// <inheritdoc />
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);

            // Cancellation is checked once here; the token is also handed on to each exporter
            // call.
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.OutputCurrent), StringLUT.OutputCurrent, this.OutputCurrent.ToString(Thread.CurrentThread.CurrentCulture), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.AutomaticRangeSelection), StringLUT.ExportSettings_AutomaticRangeSelection, this.AutomaticRangeSelection ? StringLUT.Yes : StringLUT.No, cancellationToken);

            // Mirrors GetConfiguration, exporting the manual range only when automatic selection
            // is off.
            if (!this.AutomaticRangeSelection)
            {
                exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.CurrentTransmissionRange),
                                                                  StringLUT.ManualTransmissionRange,
                                                                  this.CurrentTransmissionRange.ToString(Thread.CurrentThread.CurrentCulture),
                                                                  cancellationToken);
            }
        }
    }
}
