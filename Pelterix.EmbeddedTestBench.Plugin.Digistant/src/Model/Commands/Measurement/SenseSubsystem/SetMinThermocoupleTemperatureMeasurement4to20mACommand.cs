/*
 * Command with header SENS:TCO:REFJ:TMIN4 holding a minimum temperature. ThrowHelper checks the
 * unit, then the range, during construction, so invalid values never get stored. The parameter
 * bytes are a leading space followed by the temperature converted by DeviceUnits.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetMinThermocoupleTemperatureMeasurement4to20mACommand : Command
    {
        #region Data

        private readonly Temperature minimumTemperature;

        #endregion

        #region Constructor

        public SetMinThermocoupleTemperatureMeasurement4to20mACommand(Temperature minimumTemperature) : base("SENS:TCO:REFJ:TMIN4")
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));

            this.minimumTemperature = minimumTemperature;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.minimumTemperature));
        }
    }
}
