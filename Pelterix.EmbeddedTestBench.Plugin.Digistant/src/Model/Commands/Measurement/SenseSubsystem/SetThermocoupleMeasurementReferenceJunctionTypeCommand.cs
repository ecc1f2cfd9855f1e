/*
 * Command with header SENS:TCO:REFJ that selects a reference junction mode from a
 * DigistantMeasurementFunction. The constructor screens out the non-thermocouple functions.
 * ParameterBytes then maps each remaining thermocouple function to a fixed ASCII text with a
 * leading space.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetThermocoupleMeasurementReferenceJunctionTypeCommand : Command
    {
        #region Data

        private readonly DigistantMeasurementFunction measurementFunction;

        #endregion

        #region Constructor

        public SetThermocoupleMeasurementReferenceJunctionTypeCommand(DigistantMeasurementFunction measurementFunction) : base("SENS:TCO:REFJ")
        {
            // Voltage, Current, TemperatureRtd and Resistance (values 0, 1, 7 and 8) are rejected
            // here. Values 2 through 6 are accepted. An integer outside the enum also passes this
            // check.
            if (measurementFunction is DigistantMeasurementFunction.Voltage or DigistantMeasurementFunction.Current or DigistantMeasurementFunction.TemperatureRtd or DigistantMeasurementFunction.Resistance)
            {
                // The exception carries the rejected value as an int together with the enum type.
                throw new InvalidEnumArgumentException(ExceptionMessages.ThermocoupleMeasurementWithInvalidReferenceJunctionType, (int) measurementFunction, typeof(DigistantMeasurementFunction));
            }

            this.measurementFunction = measurementFunction;
        }

        #endregion

        #region CommandBase implementation

        protected override byte[] ParameterBytes()
        {
            // Each thermocouple member has its own text; for example,
            // ThermocoupleMeasurement4to20mA yields " 4-20MA" and
            // ThermocoupleMeasurementManualReferenceJunction yields " RJ-MAN". A value cast from
            // an integer outside the enum gets through the constructor but reaches the default arm
            // here. It then throws NotImplementedException only when the bytes are requested.
            return measurementFunction switch
            {
                DigistantMeasurementFunction.Voltage => throw new NotImplementedException(),
                DigistantMeasurementFunction.Current => throw new NotImplementedException(),
                DigistantMeasurementFunction.ThermocoupleMeasurementInternalReferenceJunction => ToAsciiBytes(" RJ-INT"),
                DigistantMeasurementFunction.ThermocoupleMeasurementManualReferenceJunction => ToAsciiBytes(" RJ-MAN"),
                DigistantMeasurementFunction.ThermocoupleMeasurementExternalReferenceJunction => ToAsciiBytes(" RJ-EXT"),
                DigistantMeasurementFunction.ThermocoupleMeasurement4to20mA => ToAsciiBytes(" 4-20MA"),
                DigistantMeasurementFunction.ThermocoupleMeasurement0to20mA => ToAsciiBytes(" 0-20MA"),
                DigistantMeasurementFunction.TemperatureRtd => throw new NotImplementedException(),
                DigistantMeasurementFunction.Resistance => throw new NotImplementedException(),
                _ => throw new NotImplementedException(),
            };
        }

        #endregion
    }
}
