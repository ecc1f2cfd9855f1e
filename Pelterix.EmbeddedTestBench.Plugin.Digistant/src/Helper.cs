/*
 * Small formatting and numeric helpers: uppercase hex text for bytes, rounding of UnitsNet
 * quantities within their own unit, and a comparison of doubles with a fixed absolute tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant;

internal static class Helper
{
    public static string ToHexString(byte value)
    {
        // BitConverter gives two uppercase hex digits for a single byte, so 10 becomes "0A" and
        // 255 becomes "FF".
        return BitConverter.ToString(new byte[] { value });
    }

    public static string ToHexString(IEnumerable<byte> byteCollection)
    {
        if (byteCollection is null)
            throw new ArgumentNullException(nameof(byteCollection));

        // Joins the per-byte strings with no separator, so {0x0A, 0xFF} gives "0AFF", and an empty
        // collection gives an empty string.
        return string.Concat(byteCollection.Select(ToHexString));
    }

    public static ElectricPotential Round(ElectricPotential electricPotential, int digits)
    {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(nameof(digits), digits, ExceptionMessages.RoundingDigistsCannotBeNegative);

        // Rounds the number in its current unit and keeps that unit, so 1.25 mV with one digit
        // becomes 1.3 mV. Midpoints go away from zero, so -2.5 with zero digits becomes -3.
        // Math.Round itself rejects more than 15 digits, and the other Round overloads behave the
        // same way.
        return new ElectricPotential(Math.Round(electricPotential.Value, digits, MidpointRounding.AwayFromZero), electricPotential.Unit);
    }

    public static ElectricCurrent Round(ElectricCurrent electricCurrent, int digits)
    {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(nameof(digits), digits, ExceptionMessages.RoundingDigistsCannotBeNegative);

        return new ElectricCurrent(Math.Round(electricCurrent.Value, digits, MidpointRounding.AwayFromZero), electricCurrent.Unit);
    }

    public static ElectricResistance Round(ElectricResistance electricResistance, int digits)
    {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(nameof(digits), digits, ExceptionMessages.RoundingDigistsCannotBeNegative);

        return new ElectricResistance(Math.Round(electricResistance.Value, digits, MidpointRounding.AwayFromZero), electricResistance.Unit);
    }

    public static Temperature Round(Temperature temperature, int digits)
    {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(nameof(digits), digits, ExceptionMessages.RoundingDigistsCannotBeNegative);

        return new Temperature(Math.Round(temperature.Value, digits, MidpointRounding.AwayFromZero), temperature.Unit);
    }

    /// <summary>
    /// Checks whether one value approximately equals another value.
    /// </summary>
    /// <param name="value1">The one value</param>
    /// <param name="value2">The other value</param>
    /// <returns>True, if value1 equals value2 up to precision of 0.00001</returns>
    public static bool ApproximateEquals(double value1, double value2)
    {
        // double.Equals treats NaN as equal to NaN, so two NaNs return true here, as do exactly
        // equal values and equal infinities.
        if (value1.Equals(value2))
        {
            return true;
        }

        // Once the exact check has failed, a NaN or infinite operand can only lead to false. This
        // also keeps NaN or infinity out of the subtraction below.
        if (double.IsInfinity(value1) || double.IsNaN(value1))
        {
            return value1.Equals(value2);
        }

        if (double.IsInfinity(value2) || double.IsNaN(value2))
        {
            return value1.Equals(value2);
        }

        // The tolerance is absolute and ignores magnitude. For example, 1.000001 and 1.000009
        // differ by 0.000008 and count as equal, but a difference of exactly 0.00001 fails because
        // the comparison is strict.
        return Math.Abs(value1 - value2) < 0.00001;
    }
}
