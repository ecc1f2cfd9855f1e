/*
 * Command with header SOUR:TCO carrying a temperature. The constructor runs the ThrowHelper unit
 * check and then the range check before storing the value. The parameter bytes are a space plus
 * the temperature as rendered by DeviceUnits.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem
{
    internal sealed class SimulateThermocoupleTemperatureCommand : Command
    {
        #region Data

        private readonly Temperature temperature;

        #endregion

        #region Constructor

        public SimulateThermocoupleTemperatureCommand(Temperature temperature) : base("SOUR:TCO")
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(temperature, nameof(temperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(temperature, nameof(temperature));

            this.temperature = temperature;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.temperature));
        }
    }
}
