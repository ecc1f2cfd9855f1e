/*
 * Configures thermocouple temperature measurement in three reference-junction modes: internal,
 * external, and a manually given junction temperature. Each sealed class names its device
 * measurement function and limits equality to its own concrete type before deferring to the shared
 * base. Each deep-copies the model, the output unit and a copied validator, and puts its function
 * line ahead of the base configuration text. The manual mode also holds a validated junction
 * temperature, which it sends as an extra command, compares with AlmostEquals, and writes into the
 * configuration text and the XML export.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings
{
    /// <summary>
    /// Thermocouple measurement with the device's internal reference junction.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class InternalThermocoupleMeasurementSettings
        : ThermocoupleTemperatureMeasurementSettingBase
    {
        public InternalThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit)
            : base(thermocoupleModel, outputTemperatureUnit)
        {
        }

        public InternalThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, IMeasurementValidator<Temperature> validator)
            : base(thermocoupleModel, outputTemperatureUnit, validator)
        {
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.ThermocoupleMeasurementInternalReferenceJunction;

        /// <summary>
        /// The type test comes first, so an external or manual setting with the same model and unit
        /// is never equal to an internal one.
        /// </summary>
        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other)
            => other is InternalThermocoupleMeasurementSettings && base.InternalEquals(other);

        /// <summary>
        /// The validator is copied through its own CreateDeepCopy rather than handing over the same
        /// instance.
        /// </summary>
        public override InternalThermocoupleMeasurementSettings CreateDeepCopy() => new(ThermocoupleModel, OutputTemperatureUnit, Validator.CreateDeepCopy());

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            // The function line is appended before base.GetConfiguration runs, so it heads the
            // text. It is formatted with the invariant culture and ends with Environment.NewLine.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}" + Environment.NewLine, StringLUT.Settings_Function, StringLUT.MeasurementFunction_InternalThermocouple);
            base.GetConfiguration(sb);
        }
    }

    /// <summary>
    /// Thermocouple measurement with an external reference junction.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class ExternalThermocoupleMeasurementSettings
        : ThermocoupleTemperatureMeasurementSettingBase
    {
        public ExternalThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit)
            : base(thermocoupleModel, outputTemperatureUnit)
        {
        }

        public ExternalThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, IMeasurementValidator<Temperature> validator)
            : base(thermocoupleModel, outputTemperatureUnit, validator)
        {
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.ThermocoupleMeasurementExternalReferenceJunction;

        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other)
            => other is ExternalThermocoupleMeasurementSettings && base.InternalEquals(other);

        public override ExternalThermocoupleMeasurementSettings CreateDeepCopy() => new(ThermocoupleModel, OutputTemperatureUnit, Validator.CreateDeepCopy());

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            // Same layout as the internal mode; only the function text differs.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}" + Environment.NewLine, StringLUT.Settings_Function, StringLUT.MeasurementFunction_External);
            base.GetConfiguration(sb);
        }
    }

    /// <summary>
    /// Thermocouple measurement with a reference junction at a manually given temperature.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class ManualThermocoupleMeasurementSettings
        : ThermocoupleTemperatureMeasurementSettingBase
    {
        private Temperature referenceJunctionTemperature;

        [DataMember]
        public Temperature ReferenceJunctionTemperature
        {
            get => referenceJunctionTemperature;
            set
            {
                // Checked before the comparison, so an invalid value always throws and leaves
                // the field unchanged.
                value.ThrowOnInvalidTemperatureUnit();
                value.ThrowOnTemperatureOutOfRange();
                // When the new value AlmostEquals the stored one, the old value stays and neither
                // SetDirty nor the notification runs.
                if (!referenceJunctionTemperature.AlmostEquals(value))
                {
                    referenceJunctionTemperature = value;
                    // The dirty mark is set before the notification, so handlers run when the
                    // setting is already dirty.
                    SetDirty();
                    InvokePropertyChanged(nameof(ReferenceJunctionTemperature));
                }
            }
        }

        /// <summary>
        /// Without a validator the setting gets an EmptyValidator, passed on to the four-argument
        /// constructor.
        /// </summary>
        public ManualThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, Temperature referenceJunctionTemperature)
            : this(thermocoupleModel, outputTemperatureUnit, referenceJunctionTemperature, new Validation.EmptyValidator<Temperature>())
        {
        }

        public ManualThermocoupleMeasurementSettings(ThermocoupleModel thermocoupleModel, TemperatureUnit outputTemperatureUnit, Temperature referenceJunctionTemperature, IMeasurementValidator<Temperature> validator)
            : base(thermocoupleModel, outputTemperatureUnit, validator)
        {
            // These are the same unit and range checks as in the property setter, so no instance
            // is built with an invalid junction temperature.
            ThrowHelper.ThrowOnInvalidTemperatureUnit(referenceJunctionTemperature, nameof(referenceJunctionTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(referenceJunctionTemperature, nameof(referenceJunctionTemperature));
            // The field is written directly instead of through the setter, so construction neither
            // marks the setting dirty nor raises a change notification.
            this.referenceJunctionTemperature = referenceJunctionTemperature;
        }

        public override DigistantMeasurementFunction RepresentingFunction => DigistantMeasurementFunction.ThermocoupleMeasurementManualReferenceJunction;

        protected override IEnumerable<ICommand> AdditionalMeasurementSettingsCommands()
        {
            // Because yield defers the read, the command carries the junction temperature held
            // when the sequence is enumerated, not when this method is called.
            yield return new SetReferenceJunctionTemperatureForMeasurementCommand(ReferenceJunctionTemperature);
        }

        /// <summary>
        /// Equal only to another manual setting whose base part matches and whose junction
        /// temperature AlmostEquals this one.
        /// </summary>
        protected override bool InternalEquals(DigistantMeasurementSettingBase<Temperature>? other)
            => other is ManualThermocoupleMeasurementSettings builtOther
               && base.InternalEquals(builtOther)
               && referenceJunctionTemperature.AlmostEquals(builtOther.referenceJunctionTemperature);

        /// <summary>
        /// The constructor repeats the unit and range checks on the copied temperature.
        /// </summary>
        public override ManualThermocoupleMeasurementSettings CreateDeepCopy() => new(ThermocoupleModel, OutputTemperatureUnit, referenceJunctionTemperature, Validator.CreateDeepCopy());

        public override void GetConfiguration(StringBuilder sb)
        {
            ArgumentNullException.ThrowIfNull(sb);
            string lineFormat = "{0}: {1}" + Environment.NewLine;
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_Function, StringLUT.MeasurementFunction_ThermocoupleManualReferenceJunction);
            // The reference temperature line sits between the function line and the base lines,
            // formatted with the invariant culture.
            sb.AppendFormat(CultureInfo.InvariantCulture, lineFormat, StringLUT.Settings_ReferenceTemperature, ReferenceJunctionTemperature);
            base.GetConfiguration(sb);
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            // Base entries are written first. The junction temperature is then added as one entry
            // keyed by the property name, with an invariant-culture string, so the export does not
            // depend on the user's culture.
            base.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(
                nameof(ReferenceJunctionTemperature),
                StringLUT.ReferenceJunctionTemperature,
                ReferenceJunctionTemperature.ToString(CultureInfo.InvariantCulture),
                cancellationToken);
        }
    }
}
