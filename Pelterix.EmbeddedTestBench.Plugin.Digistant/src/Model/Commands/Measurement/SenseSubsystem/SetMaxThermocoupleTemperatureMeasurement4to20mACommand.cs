/*
 * Command with header SENS:TCO:REFJ:TMAX4 carrying a maximum temperature. Before it is stored, the
 * constructor rejects the value through ThrowHelper if its unit is invalid or it is out of range.
 * The parameter is a leading space plus the DeviceUnits text.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetMaxThermocoupleTemperatureMeasurement4to20mACommand : Command
    {
        #region Data

        private readonly Temperature maximumTemperature;

        #endregion

        #region Constructor

        public SetMaxThermocoupleTemperatureMeasurement4to20mACommand(Temperature maximumTemperature) : base("SENS:TCO:REFJ:TMAX4")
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
