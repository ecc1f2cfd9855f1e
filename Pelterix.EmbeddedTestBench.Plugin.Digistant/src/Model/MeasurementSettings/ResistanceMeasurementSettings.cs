/*
 * Models a resistance measurement on the Digistant instrument. It holds the lead compensation
 * settings and turns them into the command sequence handed to the base class. It also supplies the
 * parser for the instrument's reply and keeps the parsed result for later export. Setters mark the
 * object dirty and raise a change notification only when a value really changes. The settings are
 * rendered as a localized result text, as an invariant-culture configuration listing and as
 * exporter entries, and each of these includes the lead value only when compensation is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.UnitSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.MeasurementResultParser;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    [DataContract(IsReference = true)]
    public sealed class ResistanceMeasurementSettings
        : DigistantMeasurementSettingBase<UnitsNet.ElectricResistance>
    {
        // the measurement result as provided by the Digistant instrument
        [DataMember(EmitDefaultValue = false)]
        private IMeasurementResultResponse<UnitsNet.ElectricResistance>? measurementResult;

        // flag indicating whether the lead resistance shall be considered in the measurement
        private bool considerLeadResistance;

        // lead resistance value to compensate
        private int leadResistance;

        /// <summary>
        /// Besides the dirty mark and notification on change, this flag decides whether the lead
        /// value command is sent and whether the lead value appears in the configuration and export
        /// output.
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

        [DataMember]
        public int LeadResistance
        {
            get => leadResistance;
            set
            {
                // Assigning the current value returns before the range check, so nothing is
                // validated, marked dirty or notified. A new value is checked first, and an
                // out-of-range one throws while the stored value stays unchanged. Data contract
                // deserialization restores members through this setter, so the check also applies
                // to loaded data.
                if (leadResistance == value)
                {
                    return;
                }

                ThrowHelper.ThrowOnLeadResistanceOutOfRange(value, null);
                if (leadResistance != value)
                {
                    leadResistance = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(LeadResistance));
                }
            }
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.Resistance;

        /// <summary>
        /// Both constructors run the same range check before storing anything, so an invalid lead
        /// resistance prevents construction. Here the parameter name is passed to the helper,
        /// whereas the setter passes null.
        /// </summary>
        public ResistanceMeasurementSettings(bool considerLeadResistance, int leadResistance)
        {
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));

            this.considerLeadResistance = considerLeadResistance;
            this.leadResistance = leadResistance;
        }

        public ResistanceMeasurementSettings(bool considerLeadResistance, int leadResistance,
                                             IMeasurementValidator<UnitsNet.ElectricResistance> validator)
            : base(validator)
        {
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));

            this.considerLeadResistance = considerLeadResistance;
            this.leadResistance = leadResistance;
        }

        /// <summary>
        /// The recorded measurement result plays no part in equality. Only the flag, the lead value
        /// and the validator are compared.
        /// </summary>
        protected override bool InternalEquals([AllowNull] DigistantMeasurementSettingBase<UnitsNet.ElectricResistance> other)
        {
            return other is ResistanceMeasurementSettings other2
                   && considerLeadResistance == other2.considerLeadResistance
                   && leadResistance == other2.leadResistance
                   && Validator.Equals(other2.Validator);
        }

        /// <summary>
        /// This is an iterator, so the fields are read when the sequence is enumerated, not when
        /// the method is called. With compensation off it yields four commands; with it on it
        /// yields five, with the lead value placed just before the final RTD function command.
        /// </summary>
        protected override IEnumerable<ICommand> MeasurementSettingsCommands()
        {
            yield return new ChangeoverCommand(true);

            // No temperature unit is passed for the resistance measurement.
            yield return new SetRtdMeasurementUnitCommand(null);

            // Select whether resistance lead compensation shall be considered in the measurement.
            yield return new ConsiderLeadResistanceMeasurementCommand(considerLeadResistance);

            if (considerLeadResistance)
            {
                // Select the lead resistance value to compensate.
                yield return new SetLeadResistanceCommand(leadResistance);
            }

            // Select the function for the RTD.
            yield return new RtdMeasurementCommand(RtdType.Ni100);
        }

        protected override IEnquiryResponseParser<IMeasurementResultResponse<UnitsNet.ElectricResistance>> MeasurementResultParser()
        {
            return new ResistanceMeasurementParser();
        }

        protected override void RecordResult(IMeasurementResultResponse<UnitsNet.ElectricResistance> measurementResult)
        {
            this.measurementResult = measurementResult;
        }

        /// <summary>
        /// Without a recorded result a fixed placeholder text is returned. Otherwise the value goes
        /// through Digistant.Helper.Round with 3 and is formatted in the current thread culture, so
        /// separators follow the user's locale.
        /// </summary>
        protected override string DetailedMeasurementResultsDescription()
        {
            if (measurementResult == null)
            {
                return StringLUT.ExportResults_NoResistance;
            }

            UnitsNet.ElectricResistance resistance = Digistant.Helper.Round(measurementResult.MeasuredValue, 3);

            return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportResults_ResistanceFormat,
                                 resistance.ToString(Thread.CurrentThread.CurrentCulture));
        }

        /// <summary>
        /// Only the settings and a deep copy of the validator are carried over, so the copy starts
        /// without a recorded measurement result.
        /// </summary>
        public override ResistanceMeasurementSettings CreateDeepCopy()
        {
            return new ResistanceMeasurementSettings(considerLeadResistance, leadResistance, Validator.CreateDeepCopy());
        }

        /// <summary>
        /// Each line reads "label: value" plus a newline. For example, with compensation on and a
        /// lead value of 5, the listing holds the function line, a Yes line and a line ending in 5.
        /// The base class appends its own lines after these.
        /// </summary>
        public override void GetConfiguration(StringBuilder sb)
        {
            string formatString = "{0}: {1}" + Environment.NewLine;
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, formatString, StringLUT.Settings_Function,
                            StringLUT.MeasurementFunction_Resistance);
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, formatString,
                            StringLUT.Settings_ConsiderLeadResistance,
                            ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No);
            if (ConsiderLeadResistance)
            {
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, formatString,
                                StringLUT.Settings_LeadResistance, LeadResistance);
            }

            base.GetConfiguration(sb);
        }

        /// <summary>
        /// The base entries come first. The lead value is written with invariant culture, so the
        /// text does not depend on the user's locale.
        /// </summary>
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(ConsiderLeadResistance), StringLUT.ConsiderLeadResistance, ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No, cancellationToken);
            if (ConsiderLeadResistance)
            {
                exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(LeadResistance), StringLUT.ReferenceJunctionTemperature, LeadResistance.ToString(System.Globalization.CultureInfo.InvariantCulture), cancellationToken);
            }
        }
    }
}
