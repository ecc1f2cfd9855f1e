/*
 * Models an RTD temperature measurement on the Digistant instrument. It holds the sensor type, the
 * lead compensation settings and the output unit, and the output unit is limited to Kelvin,
 * Celsius or Fahrenheit. These values become the command sequence handed to the base class, and a
 * temperature parser reads the instrument's reply. The recorded result is converted to the chosen
 * unit before it is shown. Setters mark the object dirty and notify listeners only on a real
 * change. The configuration listing and the exporter entries both include the lead value only when
 * compensation is on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    [DataContract(IsReference = true)]
    public sealed class RtdTemperatureMeasurementSettings
        : DigistantMeasurementSettingBase<Temperature>
    {
        // the measurement result as provided by the Digistant instrument
        [DataMember(EmitDefaultValue = false)]
        private IMeasurementResultResponse<Temperature>? measurementResult;

        // the RTD type to use
        private RtdType selectedRtdType;

        // flag indicating whether the lead resistance shall be considered in the measurement
        private bool considerLeadResistance;

        // lead resistance value to compensate
        private int leadResistance;

        // Specifies in which unit the temperature shall be returned
        private TemperatureUnit outputTemperatureUnit;

        /// <summary>
        /// Changing the sensor type changes the RTD function command sent to the instrument and the
        /// type shown in the configuration and export output.
        /// </summary>
        [DataMember]
        public RtdType SelectedRtdType
        {
            get => selectedRtdType;
            set
            {
                if (selectedRtdType != value)
                {
                    selectedRtdType = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(SelectedRtdType));
                }
            }
        }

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
                // An equal value returns before validation. An out-of-range value throws before
                // the field is touched. Because data contract deserialization goes through this
                // setter, loaded values are range-checked too.
                if (leadResistance == value)
                {
                    return;
                }

                ThrowHelper.ThrowOnLeadResistanceOutOfRange(value, null);
                leadResistance = value;
                SetDirty();
                InvokePropertyChanged(nameof(LeadResistance));
            }
        }

        [DataMember]
        public TemperatureUnit OutputTemperatureUnit
        {
            get => outputTemperatureUnit;
            set
            {
                // An unchanged value returns early, even if it is not one of the three accepted
                // units.
                if (outputTemperatureUnit == value)
                {
                    return;
                }

                // Only Kelvin, Celsius and Fahrenheit are accepted. Any other unit throws
                // InvalidEnumArgumentException, and the current unit, the dirty state and
                // listeners are left untouched.
                switch (value)
                {
                    case TemperatureUnit.Kelvin:
                    case TemperatureUnit.DegreeCelsius:
                    case TemperatureUnit.DegreeFahrenheit:
                        outputTemperatureUnit = value;
                        SetDirty();
                        InvokePropertyChanged(nameof(OutputTemperatureUnit));
                        break;

                    default:
                        throw new InvalidEnumArgumentException(ExceptionMessages.TemperatureUnitNotSupported);
                }
            }
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.TemperatureRtd;

        /// <summary>
        /// The lead resistance is checked before the unit. When both are invalid, the lead
        /// resistance error is the one raised. Fields are assigned only once both checks pass, so a
        /// failed construction never yields a partly set object.
        /// </summary>
        public RtdTemperatureMeasurementSettings(RtdType selectedRtdType, bool considerLeadResistance,
                                                 int leadResistance, TemperatureUnit outputTemperatureUnit)
        {
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));
            switch (outputTemperatureUnit)
            {
                case TemperatureUnit.Kelvin:
                case TemperatureUnit.DegreeCelsius:
                case TemperatureUnit.DegreeFahrenheit:
                    this.selectedRtdType = selectedRtdType;
                    this.considerLeadResistance = considerLeadResistance;
                    this.leadResistance = leadResistance;
                    this.outputTemperatureUnit = outputTemperatureUnit;
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(outputTemperatureUnit), (int)outputTemperatureUnit, typeof(TemperatureUnit));
            }
        }

        /// <summary>
        /// Applies the same validation order as the constructor above and also hands the validator
        /// to the base class.
        /// </summary>
        public RtdTemperatureMeasurementSettings(RtdType selectedRtdType, bool considerLeadResistance,
                                                 int leadResistance, TemperatureUnit outputTemperatureUnit,
                                                 IMeasurementValidator<Temperature> validator)
            : base(validator)
        {
            ThrowHelper.ThrowOnLeadResistanceOutOfRange(leadResistance, nameof(leadResistance));
            switch (outputTemperatureUnit)
            {
                case TemperatureUnit.Kelvin:
                case TemperatureUnit.DegreeCelsius:
                case TemperatureUnit.DegreeFahrenheit:
                    this.selectedRtdType = selectedRtdType;
                    this.considerLeadResistance = considerLeadResistance;
                    this.leadResistance = leadResistance;
                    this.outputTemperatureUnit = outputTemperatureUnit;
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(outputTemperatureUnit), (int)outputTemperatureUnit, typeof(TemperatureUnit));
            }
        }

        /// <summary>
        /// Every setting field and the validator must match. The recorded measurement result is not
        /// compared.
        /// </summary>
        protected override bool InternalEquals([AllowNull] DigistantMeasurementSettingBase<Temperature> other)
        {
            return other is RtdTemperatureMeasurementSettings other2
                   && selectedRtdType == other2.selectedRtdType
                   && considerLeadResistance == other2.considerLeadResistance
                   && leadResistance == other2.leadResistance
                   && outputTemperatureUnit == other2.outputTemperatureUnit
                   && Validator.Equals(other2.Validator);
        }

        /// <summary>
        /// This is an iterator, so field values are read at enumeration time. The order is
        /// changeover, output unit, RTD type, compensation flag and then the lead value, which is
        /// sent only when compensation is on. That gives four commands without compensation and
        /// five with it.
        /// </summary>
        protected override IEnumerable<ICommand> MeasurementSettingsCommands()
        {
            yield return new ChangeoverCommand(true);

            // Select temperature unit for RTD measurement.
            yield return new SetRtdMeasurementUnitCommand(outputTemperatureUnit);

            // Select the function for the RTD.
            yield return new RtdMeasurementCommand(selectedRtdType);

            // Select whether resistance lead compensation shall be considered in the measurement.
            yield return new ConsiderLeadResistanceMeasurementCommand(considerLeadResistance);

            if (considerLeadResistance)
            {
                // Select the lead resistance value to compensate.
                yield return new SetLeadResistanceCommand(leadResistance);
            }
        }

        protected override IEnquiryResponseParser<IMeasurementResultResponse<Temperature>> MeasurementResultParser()
        {
            return new TemperatureMeasurementParser();
        }

        /// <summary>
        /// A new result replaces the previous one. Only the latest result feeds the result
        /// description.
        /// </summary>
        protected override void RecordResult(IMeasurementResultResponse<Temperature> measurementResult)
        {
            this.measurementResult = measurementResult;
        }

        /// <summary>
        /// Without a recorded result a fixed placeholder text is returned.
        /// </summary>
        protected override string DetailedMeasurementResultsDescription()
        {
            if (measurementResult == null)
            {
                return StringLUT.ExportResults_NoTemperature;
            }

            // The measured value is first converted to the selected output unit and then rounded
            // with 2. For example, a reading of 25 °C with Fahrenheit selected becomes 77 °F. The
            // text is formatted in the current thread culture.
            Temperature temperature = Digistant.Helper.Round(measurementResult.MeasuredValue.ToUnit(outputTemperatureUnit), 2);

            return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportResults_TemperatureFormat,
                                 temperature.ToString(Thread.CurrentThread.CurrentCulture));
        }

        /// <summary>
        /// The copy gets the same settings and a deep-copied validator, but no recorded measurement
        /// result.
        /// </summary>
        public override RtdTemperatureMeasurementSettings CreateDeepCopy()
        {
            return new RtdTemperatureMeasurementSettings(selectedRtdType, considerLeadResistance, leadResistance,
                                                         outputTemperatureUnit, Validator.CreateDeepCopy());
        }

        /// <summary>
        /// Lines read "label: value" plus a newline. The output unit is not listed here. The lead
        /// value line appears only with compensation on, and the base class appends its own lines
        /// last.
        /// </summary>
        public override void GetConfiguration(StringBuilder sb)
        {
            string formatString = "{0}: {1}" + Environment.NewLine;
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, formatString, StringLUT.Settings_Function,
                            StringLUT.MeasurementFunction_TemperatureResistance);
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, formatString, StringLUT.Settings_RtdType,
                            SelectedRtdType);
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
        /// After the base entries come the RTD type and the output unit as enum names, then the
        /// compensation flag as Yes/No text. When compensation is on, the lead value follows in
        /// invariant culture.
        /// </summary>
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(SelectedRtdType), StringLUT.SelectedRtdType, SelectedRtdType.ToString(), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(OutputTemperatureUnit), StringLUT.OutputTemperatureUnit, OutputTemperatureUnit.ToString(), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(ConsiderLeadResistance), StringLUT.ConsiderLeadResistance, ConsiderLeadResistance ? StringLUT.Yes : StringLUT.No, cancellationToken);
            if (ConsiderLeadResistance)
            {
                exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(LeadResistance), StringLUT.ReferenceJunctionTemperature, LeadResistance.ToString(System.Globalization.CultureInfo.InvariantCulture), cancellationToken);
            }
        }
    }
}
