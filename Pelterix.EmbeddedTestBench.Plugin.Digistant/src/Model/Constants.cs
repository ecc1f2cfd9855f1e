/*
 * Defines fixed bounds as UnitsNet quantities, so a value held in another unit, such as millivolts
 * or kelvin, can be compared with them directly without converting it first.
 */
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model
{
    /// <summary>
    /// Limits of the Digistant calibrator for sourced values, manual ranges and temperatures. All
    /// limits are inclusive.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The sourced voltage spans -10 V to 30 V, a 40 V span, while the manual range bound below
        /// starts at 0 V rather than at the negative minimum.
        /// </summary>
        public static readonly ElectricPotential MinimumTransmissionVoltage = ElectricPotential.FromVolts(-10);
        public static readonly ElectricPotential MaximumTransmissionVoltage = ElectricPotential.FromVolts(30);
        public static readonly ElectricPotential MinimumRangeTransmissionVoltage = ElectricPotential.FromVolts(0);
        public static readonly ElectricPotential MaximumRangeTransmissionVoltage = ElectricPotential.FromVolts(30);

        /// <summary>
        /// Sourced current runs from 0 mA to 24 mA, so both a 0 to 20 mA and a 4 to 20 mA span fit
        /// inside with room to spare.
        /// </summary>
        public static readonly ElectricCurrent MinimumTransmissionCurrent = ElectricCurrent.FromMilliamperes(0);
        public static readonly ElectricCurrent MaximumTransmissionCurrent = ElectricCurrent.FromMilliamperes(24);
        public static readonly ElectricCurrent MinimumRangeTransmissionCurrent = ElectricCurrent.FromMilliamperes(0);
        public static readonly ElectricCurrent MaximumRangeTransmissionCurrent = ElectricCurrent.FromMilliamperes(24);

        /// <summary>
        /// Value and manual range share the same resistance bounds of 0 to 4000 ohms.
        /// </summary>
        public static readonly ElectricResistance MinimumTransmissionResistance = ElectricResistance.FromOhms(0);
        public static readonly ElectricResistance MaximumTransmissionResistance = ElectricResistance.FromOhms(4000);
        public static readonly ElectricResistance MinimumRangeTransmissionResistance = ElectricResistance.FromOhms(0);
        public static readonly ElectricResistance MaximumRangeTransmissionResistance = ElectricResistance.FromOhms(4000);

        /// <summary>
        /// -270 °C lies just above absolute zero at -273.15 °C; 2500 °C is the upper bound.
        /// </summary>
        public static readonly Temperature MinimumTemperature = Temperature.FromDegreesCelsius(-270);
        public static readonly Temperature MaximumTemperature = Temperature.FromDegreesCelsius(2500);
    }
}
