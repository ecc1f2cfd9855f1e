using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant;

/// <summary>
/// Temporary extensions for UnitsNet classes that introduce AlmostEquals()
/// since the default Equals() does not work as expected. 
/// </summary>
public static class UnitsNetExtensions
{
    /// <summary>
    /// Checks whether temperature1 is approximately equal to another temperature with precision of 1%.
    /// </summary>
    /// <param name="current">The current object.</param>
    /// <param name="other">The other temperature, i.e. temperature2.</param>
    /// <returns><see langword="true"/>, if current object is equal to other object.</returns>
    public static bool AlmostEquals(this Temperature current, Temperature other)
    {
        // The other value is converted into this value's unit before comparing, so the result does
        // not depend on which units the two sides use.
        double temperature1 = current.Value;
        // For temperatures the relative tolerance depends on the scale: 100 °C against 101 °C
        // passes, but the same pair compared in Kelvin (373.15 against 374.15) is well inside 1%
        // too, so the unit of the left side matters.
        double temperature2 = other.As(current.Unit);

        // Relative 1% tolerance against this value: 100 matches 99 to 101. Near zero the tolerance
        // shrinks toward zero.
        return Comparison.Equals(temperature1, temperature2, 0.01, ComparisonType.Relative);
    }

    /// <summary>
    /// Checks whether current is approximately equal to another current with precision of 1%.
    /// </summary>
    /// <param name="current">The current object.</param>
    /// <param name="other">The other current, i.e. current2.</param>
    /// <returns><see langword="true"/>, if current object is equal to other object.</returns>
    public static bool AlmostEquals(this ElectricCurrent current, ElectricCurrent other)
    {
        double current1 = current.Value;
        double current2 = other.As(current.Unit);
        // 1% relative: 10 mA matches 9.9 to 10.1 mA, whichever unit the other side is expressed
        // in.
        return Comparison.Equals(current1, current2, 0.01, ComparisonType.Relative);
    }

    /// <summary>
    /// Checks whether voltage1 is approximately equal to another voltage with precision of 1%.
    /// </summary>
    /// <param name="current">The current object.</param>
    /// <param name="other">The other voltage, i.e. voltage2.</param>
    /// <returns><see langword="true"/>, if current object is equal to other object.</returns>
    public static bool AlmostEquals(this ElectricPotential current, ElectricPotential other)
    {
        double voltage1 = current.Value;
        double voltage2 = other.As(current.Unit);

        // 1% relative to this value's magnitude, so 0 V only matches values that are exactly 0.
        return Comparison.Equals(voltage1, voltage2, 0.01, ComparisonType.Relative);
    }

    /// <summary>
    /// Checks whether resistance1 is approximately equal to another resistance with precision of 1%.
    /// </summary>
    /// <param name="current">The current object.</param>
    /// <param name="other">The other resistance, i.e. resistance2.</param>
    /// <returns><see langword="true"/>, if current object is equal to other object.</returns>
    public static bool AlmostEquals(this ElectricResistance current, ElectricResistance other)
    {
        double resistance1 = current.Value;
        double resistance2 = other.As(current.Unit);

        // 1% relative: 1 kΩ matches 990 to 1010 Ω.
        return Comparison.Equals(resistance1, resistance2, 0.01, ComparisonType.Relative);
    }
}
