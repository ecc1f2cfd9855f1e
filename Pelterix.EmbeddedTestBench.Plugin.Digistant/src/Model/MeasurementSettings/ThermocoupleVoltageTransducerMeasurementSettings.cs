/*
 * Describes a thermocouple temperature measurement on a Digistant device for the 0–20 mA or 4–20
 * mA function. It holds the thermocouple type and the output temperature unit, and the two sealed
 * types add a minimum and maximum temperature. The abstract base builds the command sequence as a
 * fixed default block followed by whatever AdditionalMeasurementSettingsCommands yields, so each
 * sealed type only appends its bound commands. A response from the TemperatureMeasurementParser
 * reaches RecordResult and is later rendered in the output unit. GetConfiguration and WriteToXml
 * are layered: each override writes its own entries and calls its base, so every level's entries
 * end up in the output.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.UnitSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.MeasurementResultParser;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using UnitsNet;
using UnitsNet.Units;
using Temperature = UnitsNet.Temperature;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    /// <summary>
    /// IsReference = true makes the data contract serializer preserve object identity, so a setting
    /// reached through several references is written once and restored as one instance.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class ThermocoupleTemperatureMeasurementSettingBase
        : DigistantMeasurementSettingBase<Temperature>
    {
        #region Variables

        /// <summary>
        /// These backing fields carry no DataMember; the properties do, so deserialization assigns
        /// through the setters and takes the change-detection path rather than writing the field
        /// directly.
        /// </summary>
        private ThermocoupleModel thermocoupleModel;
        private TemperatureUnit outputTemperatureUnit;
        /// <summary>
        /// Holds only the latest response passed to RecordResult and is null until one is recorded;
        /// EmitDefaultValue = false leaves it out of the serialized form while it is null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        private IMeasurementResultResponse<Temperature>? measurementResult;

        #endregion

        #region Properties

        [DataMember]
        public ThermocoupleModel ThermocoupleModel
        {
            get => thermocoupleModel;
            // Only a real change marks the setting dirty and notifies listeners; assigning the
            // current model again does nothing.
            set
            {
                if (thermocoupleModel != value)
                {
                    thermocoupleModel = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(ThermocoupleModel));
                }
            }
        }

        [DataMember]
        public TemperatureUnit OutputTemperatureUnit
        {
            get => outputTemperatureUnit;
            // The unit chosen here is both sent to the device and used to convert the recorded
            // result for display.
            set
            {
                if (outputTemperatureUnit != value)
                {
                    outputTemperatureUnit = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(OutputTemperatureUnit));
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Uses an EmptyValidator and chains to the full constructor, so both paths set the fields
        /// the same way.
        /// </summary>
        protected ThermocoupleTemperatureMeasurementSettingBase(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit)
            : this(thermocoupleModel, outputTemperatureUnit, new EmptyValidator<Temperature>())
        { }

        protected ThermocoupleTemperatureMeasurementSettingBase(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, IMeasurementValidator<Temperature> validator)
            : base(validator)
        {
            // Fields are written directly, not through the properties, so construction neither
            // marks the setting dirty nor raises change notifications.
            this.thermocoupleModel = thermocoupleModel;
            this.outputTemperatureUnit = outputTemperatureUnit;
        }

        #endregion

        /// <summary>
        /// Gets the package of all default measurement settings commands the user can adjust by the UI.
        /// </summary>
        private IEnumerable<ICommand> DefaultMeasurementSettingsCommands()
        {
            // The yield order fixes the order of commands: changeover, reference junction type,
            // unit, thermocouple model. As an iterator, it reads the properties when the sequence
            // is enumerated, not when the method is called, so each enumeration reflects current
            // values.
            yield return new ChangeoverCommand(true);
            // RepresentingFunction comes from the sealed type, so this command carries either the
            // 0–20 mA or the 4–20 mA function.
            yield return new SetThermocoupleMeasurementReferenceJunctionTypeCommand(RepresentingFunction);
            yield return new SetThermocoupleMeasurementUnitCommand(OutputTemperatureUnit);
            yield return new SwitchThermocoupleModelCommand(ThermocoupleModel);
        }

        /// <summary>
        /// Extension point for commands that follow the default block; the base yields nothing, so
        /// a type that does not override it contributes only the four defaults.
        /// </summary>
        protected virtual IEnumerable<ICommand> AdditionalMeasurementSettingsCommands()
        {
            yield break;
        }

        /// <summary>
        /// Compares model, unit and validator only; the recorded measurement result takes no part,
        /// so settings with different last results still compare equal.
        /// </summary>
        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other) =>
            other is ThermocoupleTemperatureMeasurementSettingBase builtOther
            && thermocoupleModel == builtOther.thermocoupleModel
            && outputTemperatureUnit == builtOther.outputTemperatureUnit
            && Validator.Equals(builtOther.Validator);

        /// <summary>
        /// Sealed so derived types cannot reorder or drop the defaults; their own commands always
        /// come after the four default commands.
        /// </summary>
        protected sealed override IEnumerable<ICommand> MeasurementSettingsCommands()
            => DefaultMeasurementSettingsCommands().Concat(AdditionalMeasurementSettingsCommands());

        protected override IEnquiryResponseParser<IMeasurementResultResponse<Temperature>> MeasurementResultParser()
        {
            // A new parser instance is returned on every call.
            return new TemperatureMeasurementParser();
        }

        protected override void RecordResult(IMeasurementResultResponse<Temperature> measurementResult)
        {
            // Replaces any earlier result; only the most recent response is kept.
            this.measurementResult = measurementResult;
        }

        protected override string DetailedMeasurementResultsDescription()
        {
            // Null means no result has been recorded, and a fixed text is returned instead of a
            // value.
            if (measurementResult is null)
            {
                return StringLUT.ExportResults_NoTemperature;
            }
            else
            {
                // The value is converted into the output unit before rounding, so the text uses
                // the unit the user chose; a reading of 300 K with DegreeCelsius becomes 26.85 °C
                // before Helper.Round with 2 is applied. Both the format and the temperature use
                // the current culture because this text is for display.
                Temperature roundedTemperature = Digistant.Helper.Round(measurementResult.MeasuredValue.ToUnit(outputTemperatureUnit), 2);
                return string.Format(CultureInfo.CurrentCulture, StringLUT.ExportResults_TemperatureFormat, roundedTemperature.ToString(CultureInfo.CurrentCulture));
            }
        }

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            // Each entry becomes one "label: value" line ending with the platform newline.
            string lineFormat = "{0}: {1}" + Environment.NewLine;

            // A model without a case here yields an empty string, so its line is still written
            // with nothing after the label.
            string thermocoupleModelString = ThermocoupleModel switch
            {
                ThermocoupleModel.TcTypeK => StringLUT.ThermocoupleModel_TcTypeK,
                ThermocoupleModel.TcTypeL => StringLUT.ThermocoupleModel_TcTypeL,
                ThermocoupleModel.TcTypeT => StringLUT.ThermocoupleModel_TcTypeT,
                ThermocoupleModel.TcTypeM => StringLUT.ThermocoupleModel_TcTypeM,
                ThermocoupleModel.TcTypeN => StringLUT.ThermocoupleModel_TcTypeN,
                ThermocoupleModel.TcTypeR => StringLUT.ThermocoupleModel_TcTypeR,
                ThermocoupleModel.TcTypeS => StringLUT.ThermocoupleModel_TcTypeS,
                ThermocoupleModel.TcTypeG2 => StringLUT.ThermocoupleModel_TcTypeG2,
                ThermocoupleModel.TcTypeB => StringLUT.ThermocoupleModel_TcTypeB,
                ThermocoupleModel.TcTypeC => StringLUT.ThermocoupleModel_TcTypeC,
                ThermocoupleModel.TcTypeD => StringLUT.ThermocoupleModel_TcTypeD,
                ThermocoupleModel.TcTypeU => StringLUT.ThermocoupleModel_TcTypeU,
                ThermocoupleModel.TcTypeJ => StringLUT.ThermocoupleModel_TcTypeJ,
                ThermocoupleModel.TcTypeE => StringLUT.ThermocoupleModel_TcTypeE,
                _ => string.Empty
            };

            // Only Fahrenheit, Celsius and Kelvin have display texts; every other temperature
            // unit, and any value outside the enum, produces an empty string.
            string tempUnitString = OutputTemperatureUnit switch
            {
                TemperatureUnit.DegreeFahrenheit => StringLUT.DigistantUnit_Fahrenheit,
                TemperatureUnit.DegreeCelsius => StringLUT.DigistantUnit_Celsius,
                TemperatureUnit.DegreeDelisle => string.Empty,
                TemperatureUnit.DegreeNewton => string.Empty,
                TemperatureUnit.DegreeRankine => string.Empty,
                TemperatureUnit.DegreeReaumur => string.Empty,
                TemperatureUnit.DegreeRoemer => string.Empty,
                TemperatureUnit.Kelvin => StringLUT.DigistantUnit_Kelvin,
                TemperatureUnit.SolarTemperature => string.Empty,
                TemperatureUnit.MillidegreeCelsius => string.Empty,
                _ => string.Empty
            };

            // These two lines follow whatever the derived override appended before calling down,
            // and precede the lines written by the base class.
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_OutputTemperatureUnit, tempUnitString);
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_TcType, thermocoupleModelString);

            base.GetConfiguration(sb);
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            // A null exporter throws here, before the base writes any entries.
            ArgumentNullException.ThrowIfNull(exporter);
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            // Added after the base entries; model and unit are exported as enum member names from
            // ToString, not as the localized texts GetConfiguration uses.
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(ThermocoupleModel),
                StringLUT.TcType,
                ThermocoupleModel.ToString(),
                cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(OutputTemperatureUnit),
                StringLUT.OutputTemperatureUnit,
                OutputTemperatureUnit.ToString(),
                cancellationToken);
        }
    }

    /// <summary>
    /// Setting for the 0–20 mA function: adds a minimum and maximum temperature to the base
    /// settings and sends them after the default commands.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class ThermocoupleVoltageTransducer0to20mAMeasurementSettings
        : ThermocoupleTemperatureMeasurementSettingBase
    {
        #region Variables

        /// <summary>
        /// Kept in whatever unit passed the unit check; changes and equality are judged with
        /// AlmostEquals, not exact equality.
        /// </summary>
        private Temperature minimumTemperature;
        private Temperature maximumTemperature;

        #endregion

        #region Properties

        [DataMember]
        public Temperature MinimumTemperature
        {
            get => minimumTemperature;
            set
            {
                // Both checks run before the change test, so a value they reject leaves the field,
                // the dirty flag and listeners untouched. Deserialization also assigns through
                // this setter, so serialized data passes the same checks.
                ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
                ThrowHelper.ThrowOnTemperatureOutOfRange(value);
                // A value that AlmostEquals the current one counts as unchanged and raises no
                // notification.
                if (!minimumTemperature.AlmostEquals(value))
                {
                    minimumTemperature = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(MinimumTemperature));
                }
            }
        }

        [DataMember]
        public Temperature MaximumTemperature
        {
            get => maximumTemperature;
            set
            {
                ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
                ThrowHelper.ThrowOnTemperatureOutOfRange(value);
                if (!maximumTemperature.AlmostEquals(value))
                {
                    maximumTemperature = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(MaximumTemperature));
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The base constructor runs first with an EmptyValidator; then the unit is checked for
        /// both bounds before either range check, and each check gets the parameter name so an
        /// exception names the offending argument.
        /// </summary>
        public ThermocoupleVoltageTransducer0to20mAMeasurementSettings(Temperature minimumTemperature, Temperature maximumTemperature, ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit)
            : base(thermocoupleModel, outputTemperatureUnit)
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));
            // Direct field writes keep construction from marking the setting dirty or raising
            // notifications, as in the base.
            this.minimumTemperature = minimumTemperature;
            this.maximumTemperature = maximumTemperature;
        }

        /// <summary>
        /// Same checks as the four-argument constructor, but keeps the supplied validator;
        /// CreateDeepCopy uses this overload.
        /// </summary>
        public ThermocoupleVoltageTransducer0to20mAMeasurementSettings(Temperature minimumTemperature, Temperature maximumTemperature, ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, IMeasurementValidator<Temperature> validator)
            : base(thermocoupleModel, outputTemperatureUnit, validator)
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));
            this.minimumTemperature = minimumTemperature;
            this.maximumTemperature = maximumTemperature;
        }

        #endregion

        protected override IEnumerable<ICommand> AdditionalMeasurementSettingsCommands()
        {
            // Minimum precedes maximum, and both follow the four base commands.
            yield return new SetMinThermocoupleTemperatureMeasurement0to20mACommand(MinimumTemperature);
            yield return new SetMaxThermocoupleTemperatureMeasurement0to20mACommand(MaximumTemperature);
        }

        /// <summary>
        /// Checks the exact sealed type first, so a 0–20 mA and a 4–20 mA setting with equal fields
        /// never compare equal; the base comparison then covers model, unit and validator, and the
        /// bounds use AlmostEquals.
        /// </summary>
        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other)
            => other is ThermocoupleVoltageTransducer0to20mAMeasurementSettings builtOther
               && base.InternalEquals(builtOther)
               && minimumTemperature.AlmostEquals(builtOther.minimumTemperature)
               && maximumTemperature.AlmostEquals(builtOther.maximumTemperature)
               && Validator.Equals(builtOther.Validator);

        /// <summary>
        /// This value is also what the base passes to the reference junction type command.
        /// </summary>
        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.ThermocoupleMeasurement0to20mA;

        /// <summary>
        /// The copy gets the same bounds, model and unit and a deep copy of the validator, but no
        /// recorded measurement result, since the constructor leaves that field null.
        /// </summary>
        public override ThermocoupleVoltageTransducer0to20mAMeasurementSettings CreateDeepCopy() => new(minimumTemperature, maximumTemperature, ThermocoupleModel, OutputTemperatureUnit, Validator.CreateDeepCopy());

        /// <summary>
        /// Writes the function and both bounds before calling the base, so the text reads function,
        /// minimum, maximum, output unit, thermocouple type, then whatever the higher base adds.
        /// </summary>
        public override void GetConfiguration(StringBuilder sb)
        {
            string lineFormat = "{0}: {1}" + Environment.NewLine;

            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_Function, StringLUT.MeasurementFunction_Thermocouple0to20mA);
            // AppendFormat passes the invariant culture to the Temperature formatting, so these
            // bounds do not follow the user's locale, unlike the result description.
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_TemperatureMin, MinimumTemperature);
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_TemperatureMax, MaximumTemperature);

            base.GetConfiguration(sb);
        }

        /// <summary>
        /// Base entries come first, then model and unit, then the two bounds written with the
        /// invariant culture so the exported text does not depend on the current culture.
        /// </summary>
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(MinimumTemperature),
                StringLUT.MinimumTemperature,
                MinimumTemperature.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(MaximumTemperature),
                StringLUT.MaximumTemperature,
                MaximumTemperature.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
        }

    }

    /// <summary>
    /// Setting for the 4–20 mA function; its members follow the same rules as the 0–20 mA type and
    /// differ only in the commands and function value they use.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class ThermocoupleVoltageTransducer4to20mAMeasurementSettings
        : ThermocoupleTemperatureMeasurementSettingBase
    {
        #region Variables

        private Temperature minimumTemperature;
        private Temperature maximumTemperature;

        #endregion

        #region Properties

        [DataMember]
        public Temperature MinimumTemperature
        {
            get => minimumTemperature;
            set
            {
                // Validation again precedes the change test, so rejected values never reach the
                // field or listeners.
                ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
                ThrowHelper.ThrowOnTemperatureOutOfRange(value);
                if (!minimumTemperature.AlmostEquals(value))
                {
                    minimumTemperature = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(MinimumTemperature));
                }
            }
        }

        [DataMember]
        public Temperature MaximumTemperature
        {
            get => maximumTemperature;
            set
            {
                ThrowHelper.ThrowOnInvalidTemperatureUnit(value);
                ThrowHelper.ThrowOnTemperatureOutOfRange(value);
                if (!maximumTemperature.AlmostEquals(value))
                {
                    maximumTemperature = value;
                    SetDirty();
                    InvokePropertyChanged(nameof(MaximumTemperature));
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Same check order as the 0–20 mA constructor: both unit checks, then both range checks,
        /// each naming its parameter.
        /// </summary>
        public ThermocoupleVoltageTransducer4to20mAMeasurementSettings(Temperature minimumTemperature, Temperature maximumTemperature, ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit)
            : base(thermocoupleModel, outputTemperatureUnit)
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));
            this.minimumTemperature = minimumTemperature;
            this.maximumTemperature = maximumTemperature;
        }

        /// <summary>
        /// Keeps the supplied validator; CreateDeepCopy relies on this overload.
        /// </summary>
        public ThermocoupleVoltageTransducer4to20mAMeasurementSettings(Temperature minimumTemperature, Temperature maximumTemperature, ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, IMeasurementValidator<Temperature> validator)
            : base(thermocoupleModel, outputTemperatureUnit, validator)
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));
            this.minimumTemperature = minimumTemperature;
            this.maximumTemperature = maximumTemperature;
        }

        #endregion

        /// <summary>
        /// Sends the bounds through the 4–20 mA command types, after the four base commands.
        /// </summary>
        protected override IEnumerable<ICommand> AdditionalMeasurementSettingsCommands()
        {
            yield return new SetMinThermocoupleTemperatureMeasurement4to20mACommand(MinimumTemperature);
            yield return new SetMaxThermocoupleTemperatureMeasurement4to20mACommand(MaximumTemperature);
        }

        /// <summary>
        /// The exact-type check keeps this from matching a 0–20 mA setting even when every field is
        /// equal.
        /// </summary>
        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other)
            => other is ThermocoupleVoltageTransducer4to20mAMeasurementSettings builtOther
               && base.InternalEquals(builtOther)
               && minimumTemperature.AlmostEquals(builtOther.minimumTemperature)
               && maximumTemperature.AlmostEquals(builtOther.maximumTemperature)
               && Validator.Equals(builtOther.Validator);

        /// <summary>
        /// Selects the 4–20 mA function for the reference junction type command built in the base.
        /// </summary>
        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.ThermocoupleMeasurement4to20mA;

        /// <summary>
        /// As with the 0–20 mA type, the copy has its own validator copy and starts with no
        /// recorded result.
        /// </summary>
        public override ThermocoupleVoltageTransducer4to20mAMeasurementSettings CreateDeepCopy() => new(minimumTemperature, maximumTemperature, ThermocoupleModel, OutputTemperatureUnit, Validator.CreateDeepCopy());

        public override void GetConfiguration(StringBuilder sb)
        {
            string lineFormat = "{0}: {1}" + Environment.NewLine;

            // Only the function text differs from the 0–20 mA output; the unit and thermocouple
            // lines come from the shared base.
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_Function, StringLUT.MeasurementFunction_Thermocouple4to20mA);
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_TemperatureMin, MinimumTemperature);
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_TemperatureMax, MaximumTemperature);

            base.GetConfiguration(sb);
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            // Export order matches the 0–20 mA type: base entries, model, unit, minimum, maximum.
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(MinimumTemperature),
                StringLUT.MinimumTemperature,
                MinimumTemperature.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(MaximumTemperature),
                StringLUT.MaximumTemperature,
                MaximumTemperature.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
        }
    }
}
