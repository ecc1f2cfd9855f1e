/*
 * Command with header SENS:TCO:REFJ:TMAX0 that carries a maximum temperature. ThrowHelper checks
 * the value's unit and then its range in the constructor, so a stored value has passed both. The
 * parameter bytes are a space followed by the DeviceUnits text for that temperature.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetMaxThermocoupleTemperatureMeasurement0to20mACommand : Command
    {
        #region Data

        private readonly Temperature maximumTemperature;

        #endregion

        #region Constructor

        public SetMaxThermocoupleTemperatureMeasurement0to20mACommand(Temperature maximumTemperature) : base("SENS:TCO:REFJ:TMAX0")
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));

            this.maximumTemperature = maximumTemperature;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.maximumTemperature));
        }
    }
}
