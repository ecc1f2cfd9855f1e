/*
 * Command with header SOUR:RES carrying a simulated resistance. ThrowHelper checks the unit and
 * then the transmission resistance range in the constructor, so only values passing both are
 * stored. The parameter bytes are a space and the DeviceUnits text.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem
{
    internal sealed class SimulateRtdResistanceCommand : Command
    {
        #region Data

        private readonly ElectricResistance simulatedResistance;

        #endregion

        #region Constructor

        public SimulateRtdResistanceCommand(ElectricResistance simulatedResistance) : base("SOUR:RES")
        {
            ThrowHelper.ThrowOnInvalidResistanceUnit(simulatedResistance, nameof(simulatedResistance));
            ThrowHelper.ThrowOnTransmissionResistanceOutOfRange(simulatedResistance, nameof(simulatedResistance));

            this.simulatedResistance = simulatedResistance;
        }

        #endregion

        protected override byte[] ParameterBytes()
        {
            return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.simulatedResistance));
        }
    }
}
