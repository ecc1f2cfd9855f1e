using System;
using System.Globalization;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions
{
    /// <summary>
    /// Converts quantities to and from the number-and-suffix text the Digistant uses for values,
    /// e.g. "1.5 V", "0.012 A", "100 OHM", "25 CEL". Voltages, currents and resistances travel in
    /// volt, ampere and ohm; temperatures keep their own unit (CEL, FAR or K).
    /// </summary>
    internal static class DeviceUnits
    {
        public const string Volt = "V";
        public const string Ampere = "A";
        public const string Ohm = "OHM";
        public const string Celsius = "CEL";
        public const string Fahrenheit = "FAR";
        public const string Kelvin = "K";

        private static string Format(double value, string suffix)
        {
            return value.ToString("R", CultureInfo.InvariantCulture) + " " + suffix;
        }

        public static string ToDeviceText(ElectricPotential electricPotential) => Format(electricPotential.Volts, Volt);

        public static string ToDeviceText(ElectricCurrent electricCurrent) => Format(electricCurrent.Amperes, Ampere);

        public static string ToDeviceText(ElectricResistance electricResistance) => Format(electricResistance.Ohms, Ohm);

        public static string ToDeviceText(Temperature temperature)
        {
            return temperature.Unit switch
            {
                TemperatureUnit.DegreeFahrenheit => Format(temperature.DegreesFahrenheit, Fahrenheit),
                TemperatureUnit.Kelvin => Format(temperature.Kelvins, Kelvin),
                _ => Format(temperature.DegreesCelsius, Celsius)
            };
        }

        /// <summary>
        /// Splits "number suffix" and builds the quantity; returns null when the text does not
        /// have that form or the suffix is unknown.
        /// </summary>
        public static IQuantity? FromDeviceText(string text)
        {
            string[] parts = text.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                return null;
            }

            return parts[1].ToUpperInvariant() switch
            {
                Volt => ElectricPotential.FromVolts(value),
                Ampere => ElectricCurrent.FromAmperes(value),
                Ohm => ElectricResistance.FromOhms(value),
                Celsius => Temperature.FromDegreesCelsius(value),
                Fahrenheit => Temperature.FromDegreesFahrenheit(value),
                Kelvin => Temperature.FromKelvins(value),
                _ => null
            };
        }
    }
}
