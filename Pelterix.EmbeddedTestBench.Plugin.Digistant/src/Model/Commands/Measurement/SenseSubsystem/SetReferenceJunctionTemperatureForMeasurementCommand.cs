/*
 * Command with header SENS:TCO:REFJ:TMAN holding a reference junction temperature. The constructor
 * has ThrowHelper check the unit and then the range, throwing before the field is assigned. As a
 * result, any instance carries a value that passed both checks. The parameter bytes are a space
 * plus the DeviceUnits text.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SenseSubsystem
{
    internal sealed class SetReferenceJunctionTemperatureForMeasurementCommand : Command
    {
        #region Data

        private readonly Temperature referenceJunctionTemperature;

        #endregion

        #region Constructor

        public SetReferenceJunctionTemperatureForMeasurementCommand(Temperature referenceJunctionTemperature) : base("SENS:TCO:REFJ:TMAN")
        {
            ThrowHelper.ThrowOnInvalidTemperatureUnit(referenceJunctionTemperature, nameof(referenceJunctionTemperature));
            ThrowHelper.ThrowOnTemperatureOutOfRange(referenceJunctionTemperature, nameof(referenceJunctionTemperature));

            this.referenceJunctionTemperature = referenceJunctionTemperature;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.referenceJunctionTemperature));
        }
    }
}
