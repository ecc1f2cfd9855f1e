/*
 * Command with the same SOUR:RES header as SimulateRtdResistanceCommand, but its parameter is a
 * temperature. The constructor validates the unit and then the range via ThrowHelper before
 * storing the value. The parameter bytes are a leading space followed by the DeviceUnits text.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem
{
    internal sealed class SimulateRtdTemperatureCommand : Command
    {
        #region Data

        private readonly Temperature simulatedTemperature;

        #endregion

        #region Constructor

        public SimulateRtdTemperatureCommand(Temperature simulatedTemperature) : base("SOUR:RES")
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(simulatedTemperature, nameof(simulatedTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(simulatedTemperature, nameof(simulatedTemperature));

            this.simulatedTemperature = simulatedTemperature;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.simulatedTemperature));
        }
    }
}
