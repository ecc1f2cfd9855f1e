/*
 * Command with header SOUR:TCO:REFJ that selects a thermocouple simulation mode from a
 * DigistantTransmissionFunction. The constructor rejects the non-thermocouple functions.
 * ParameterBytes then maps each of the five thermocouple members to a fixed ASCII text with a
 * leading space.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem
{
    internal sealed class SetThermocoupleTransmissionReferenceJunctionTypeCommand : Command
    {
        #region Data

        private readonly DigistantTransmissionFunction transmissionFunction;

        #endregion

        #region Constructor

        public SetThermocoupleTransmissionReferenceJunctionTypeCommand(DigistantTransmissionFunction transmissionFunction) : base("SOUR:TCO:REFJ")
        {
            // Voltage, Current, TemperatureRtd and Resistance throw here, before the field is set.
            // Unlike the measurement counterpart, the exception receives only the message, not the
            // value or enum type.
            if (transmissionFunction is DigistantTransmissionFunction.Voltage or DigistantTransmissionFunction.Current or DigistantTransmissionFunction.TemperatureRtd or DigistantTransmissionFunction.Resistance)
            {
                throw new InvalidEnumArgumentException(ExceptionMessages.ThermocoupleTransmissionWithInvalidReferenceJunctionType);
            }

            this.transmissionFunction = transmissionFunction;
        }

        #endregion

        #region CommandBase implementation

        protected override byte[] ParameterBytes()
        {
            // For example, ThermocoupleSimulationExternalReferenceJunction sends " TC+RJ-AUT". Any
            // value without an arm, such as an integer outside the enum, throws
            // NotImplementedException when the bytes are built.
            return transmissionFunction switch
            {
                DigistantTransmissionFunction.ThermocoupleSimulationWithoutReferenceJunction => ToAsciiBytes(" TC"),
                DigistantTransmissionFunction.ThermocoupleSimulationManualReferenceJunction => ToAsciiBytes(" TC+RJ-MAN"),
                DigistantTransmissionFunction.ThermocoupleSimulationExternalReferenceJunction => ToAsciiBytes(" TC+RJ-AUT"),
                DigistantTransmissionFunction.ThermocoupleSimulation4to20mA => ToAsciiBytes(" TC+4-20MA"),
                DigistantTransmissionFunction.ThermocoupleSimulation0to20mA => ToAsciiBytes(" TC+0-20MA"),
                _ => throw new System.NotImplementedException()
            };
        }

        #endregion
    }
}
