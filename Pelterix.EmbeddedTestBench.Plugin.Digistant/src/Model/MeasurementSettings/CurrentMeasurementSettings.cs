/*
 * Supplies the current-specific parts of a measurement: the commands that put the device into
 * current measurement, the parser for its reply, storage of the returned value and its text for
 * progress and export. The base class drives the sequence and calls these members in turn.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.MeasurementResultParser;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    /// <summary>
    /// Current measurement. It selects the measuring channel and the current function, and keeps
    /// the latest current result.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class CurrentMeasurementSettings
        : DigistantMeasurementSettingBase<ElectricCurrent>
    {
        // the measurement result as provided by the Digistant instrument
        [DataMember(EmitDefaultValue = false)]
        private IMeasurementResultResponse<ElectricCurrent>? measurementResult;

        /// <summary>
        /// The editor selects its function combo box entry from this value and compares it before
        /// replacing the setting, so reselecting Current keeps this instance.
        /// </summary>
        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.Current;

        /// <summary>
        /// Chains to the base's default constructor, which installs an EmptyValidator, so a setting
        /// built this way measures without limits.
        /// </summary>
        public CurrentMeasurementSettings()
        {
        }

        /// <summary>
        /// A null validator is rejected by the base constructor with ArgumentNullException.
        /// </summary>
        public CurrentMeasurementSettings(IMeasurementValidator<ElectricCurrent> validator)
            : base(validator)
        {
        }

        /// <summary>
        /// Only the type and the validator take part; the stored measurement result does not, so
        /// two settings with different last results still compare equal.
        /// </summary>
        protected override bool InternalEquals([AllowNull] DigistantMeasurementSettingBase<ElectricCurrent> other)
        {
            return other is CurrentMeasurementSettings && Validator.Equals(other.Validator);
        }

        /// <summary>
        /// The changeover command is yielded before the current function, and the base sends both
        /// in one SendCommands call in this order; the commands are created only when the sequence
        /// is enumerated.
        /// </summary>
        protected override IEnumerable<ICommand> MeasurementSettingsCommands()
        {
            yield return new ChangeoverCommand(true);
            yield return new CurrentMeasurementCommand();
        }

        /// <summary>
        /// A new parser is handed out for every fetch.
        /// </summary>
        protected override IEnquiryResponseParser<IMeasurementResultResponse<ElectricCurrent>> MeasurementResultParser()
        {
            return new CurrentMeasurementParser();
        }

        /// <summary>
        /// Only the latest result is kept; each measurement overwrites the previous one, and a null
        /// field is left out when serialized.
        /// </summary>
        protected override void RecordResult(IMeasurementResultResponse<ElectricCurrent> measurementResult)
        {
            this.measurementResult = measurementResult;
        }

        protected override string DetailedMeasurementResultsDescription()
        {
            // No result exists before the first measurement, or after loading a setting saved
            // without one.
            if (measurementResult == null)
            {
                return StringLUT.ExportResults_NoCurrent;
            }

            // The value is formatted with the current culture, so the decimal separator follows
            // the user, for example "0.0123 A" or "0,0123 A".
            ElectricCurrent current = Digistant.Helper.Round(measurementResult.MeasuredValue, 6);
            return string.Format(Thread.CurrentThread.CurrentCulture, StringLUT.ExportResults_CurrentFormat,
                                 current.ToString(Thread.CurrentThread.CurrentCulture));
        }

        public override CurrentMeasurementSettings CreateDeepCopy()
        {
            // The copy gets a deep copy of the validator but no measured result, so it starts as
            // if never measured.
            return new CurrentMeasurementSettings(Validator.CreateDeepCopy());
        }

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            // The function line is written with the invariant culture before base.GetConfiguration
            // appends the validator's line last.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}" + Environment.NewLine, StringLUT.Settings_Function,
                            StringLUT.MeasurementFunction_Current);
            base.GetConfiguration(sb);
        }
    }
}
