/*
 * Describes a voltage measurement. It yields the changeover and voltage commands for the device,
 * supplies VoltageMeasurementParser for the reply, keeps the latest parsed result and reports it
 * converted into a chosen output unit. Equality and deep copies cover only the output unit and the
 * validator, so a recorded result is neither compared nor copied. The configuration text and the
 * XML export add the output unit after the base entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.MeasurementResultParser;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    /// <summary>
    /// Voltage measurement. The result is shown in <see cref="OutputResultUnit"/>.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class VoltageMeasurementSettings
        : DigistantMeasurementSettingBase<ElectricPotential>
    {
        // the measurement result as provided by the Digistant instrument
        [DataMember(EmitDefaultValue = false)]
        private IMeasurementResultResponse<ElectricPotential>? measurementResult;

        // the unit in which the result is shown
        private ElectricPotentialUnit outputResultUnit;

        [DataMember]
        public ElectricPotentialUnit OutputResultUnit
        {
            get => outputResultUnit;
            // Setting the same unit again does nothing; a different unit marks the setting dirty
            // and then raises the notification.
            set
            {
                if (outputResultUnit != value)
                {
                    outputResultUnit = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(OutputResultUnit));
                }
            }
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.Voltage;

        /// <summary>
        /// The validator is left to the base class's parameterless constructor. The field is
        /// written directly, so construction causes no dirty mark and no notification.
        /// </summary>
        public VoltageMeasurementSettings(ElectricPotentialUnit outputResultUnit)
        {
            this.outputResultUnit = outputResultUnit;
        }

        public VoltageMeasurementSettings(ElectricPotentialUnit outputResultUnit, IMeasurementValidator<ElectricPotential> validator)
            : base(validator)
        {
            this.outputResultUnit = outputResultUnit;
        }

        /// <summary>
        /// Compares only the output unit and the validator. base.InternalEquals is not called here,
        /// and the recorded result plays no part.
        /// </summary>
        protected override bool InternalEquals([AllowNull] DigistantMeasurementSettingBase<ElectricPotential> other)
        {
            return other is VoltageMeasurementSettings other2
                   && outputResultUnit == other2.outputResultUnit
                   && Validator.Equals(other2.Validator);
        }

        protected override IEnumerable<ICommand> MeasurementSettingsCommands()
        {
            // Yielded in this order, so the changeover command comes before the voltage function
            // command in the sequence.
            yield return new ChangeoverCommand(true);
            yield return new VoltageMeasurementCommand();
        }

        protected override IEnquiryResponseParser<IMeasurementResultResponse<ElectricPotential>> MeasurementResultParser()
        {
            return new VoltageMeasurementParser();
        }

        /// <summary>
        /// Each call replaces the previous result; only the latest one is kept for the description.
        /// </summary>
        protected override void RecordResult(IMeasurementResultResponse<ElectricPotential> measurementResult)
        {
            this.measurementResult = measurementResult;
        }

        protected override string DetailedMeasurementResultsDescription()
        {
            // Until a result is recorded, the fixed no-voltage text is returned.
            if (measurementResult == null)
            {
                return StringLUT.ExportResults_NoVoltage;
            }

            // Converted to the output unit, then rounded to 3 decimals in that unit.
            ElectricPotential voltage = Digistant.Helper.Round(measurementResult.MeasuredValue.ToUnit(outputResultUnit), 3);
            // Formatted with the current thread culture. For example, a reading of 0.0123456 V
            // with millivolt as the output unit converts to 12.3456 mV before rounding.
            return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportResults_VoltageFormat,
                                 voltage.ToString(Thread.CurrentThread.CurrentCulture));
        }

        public override VoltageMeasurementSettings CreateDeepCopy()
        {
            // The new instance starts with no recorded result.
            return new VoltageMeasurementSettings(outputResultUnit, Validator.CreateDeepCopy());
        }

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            string formatString = "{0}: {1}" + Environment.NewLine;
            sb.AppendFormat(CultureInfo.InvariantCulture, formatString, StringLUT.Settings_Function,
                            StringLUT.MeasurementFunction_Voltage);
            // The unit is written here as its abbreviation, while the XML export writes the enum
            // name.
            sb.AppendFormat(CultureInfo.InvariantCulture, formatString, StringLUT.Settings_Measurement_Unit,
                            ElectricPotential.GetAbbreviation(outputResultUnit));
            base.GetConfiguration(sb);
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(OutputResultUnit), StringLUT.OutputVoltageUnit, OutputResultUnit.ToString(), cancellationToken);
        }
    }
}
