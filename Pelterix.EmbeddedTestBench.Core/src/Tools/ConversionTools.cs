using System;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools
{
    /// <summary>
    /// A helper class for conversions.
    /// </summary>
    public static class ConversionTools
    {
        /// <summary>
        /// All conversions use int arithmetic, so results are truncated and must fit in int. 24
        /// days is 2,073,600,000 ms. 25 days would be 2,160,000,000, which is past int.MaxValue.
        /// </summary>
        private const int MillisecondsPerSecond = 1000;
        /// <summary>
        /// The same factor serves as seconds per minute and as minutes per hour.
        /// </summary>
        private const int Base60 = 60;
        private const int HoursPerDay = 24;
        /// <summary>
        /// A year is fixed at 365 days, with no leap days. The TimeSpan overload uses the same
        /// length.
        /// </summary>
        private const int DaysPerYear = 365;

        /// <summary>
        /// Converts a value given in ms to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromMilliseconds(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value,
            Enums.Enums.TimeUnit.Seconds => value / MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Minutes => value / MillisecondsPerSecond / Base60,
            Enums.Enums.TimeUnit.Hours => value / MillisecondsPerSecond / Base60 / Base60,
            Enums.Enums.TimeUnit.Days => value / MillisecondsPerSecond / Base60 / Base60 / HoursPerDay,
            Enums.Enums.TimeUnit.Years => value / MillisecondsPerSecond / Base60 / Base60 / HoursPerDay / DaysPerYear,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value given in seconds to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromSeconds(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value * MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Seconds => value,
            Enums.Enums.TimeUnit.Minutes => value / Base60,
            Enums.Enums.TimeUnit.Hours => value / Base60 / Base60,
            Enums.Enums.TimeUnit.Days => value / Base60 / Base60 / HoursPerDay,
            Enums.Enums.TimeUnit.Years => value / Base60 / Base60 / HoursPerDay / DaysPerYear,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value given in minutes to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromMinutes(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value * Base60 * MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Seconds => value * Base60,
            Enums.Enums.TimeUnit.Minutes => value,
            Enums.Enums.TimeUnit.Hours => value / Base60,
            Enums.Enums.TimeUnit.Days => value / Base60 / HoursPerDay,
            Enums.Enums.TimeUnit.Years => value / Base60 / HoursPerDay / DaysPerYear,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value given in hours to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromHours(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value * Base60 * Base60 * MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Seconds => value * Base60 * Base60,
            Enums.Enums.TimeUnit.Minutes => value * Base60,
            Enums.Enums.TimeUnit.Hours => value,
            Enums.Enums.TimeUnit.Days => value / HoursPerDay,
            Enums.Enums.TimeUnit.Years => value / HoursPerDay / DaysPerYear,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value given in days to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromDays(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value * HoursPerDay * Base60 * Base60 * MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Seconds => value * HoursPerDay * Base60 * Base60,
            Enums.Enums.TimeUnit.Minutes => value * HoursPerDay * Base60,
            Enums.Enums.TimeUnit.Hours => value * HoursPerDay,
            Enums.Enums.TimeUnit.Days => value,
            Enums.Enums.TimeUnit.Years => value / DaysPerYear,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value given in years to another time unit.
        /// </summary>
        /// <param name="timeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        private static int ConvertFromYears(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => value * DaysPerYear * HoursPerDay * Base60 * Base60 * MillisecondsPerSecond,
            Enums.Enums.TimeUnit.Seconds => value * DaysPerYear * HoursPerDay * Base60 * Base60,
            Enums.Enums.TimeUnit.Minutes => value * DaysPerYear * HoursPerDay * Base60,
            Enums.Enums.TimeUnit.Hours => value * DaysPerYear * HoursPerDay,
            Enums.Enums.TimeUnit.Days => value * DaysPerYear,
            Enums.Enums.TimeUnit.Years => value,
            _ => throw new NotImplementedException(),
        };

        /// <summary>
        /// Converts a value from one time unit to another.
        /// </summary>
        /// <param name="originTimeUnit">
        /// The time unit the value is defined in.
        /// </param>
        /// <param name="destinationTimeUnit">
        /// The time unit the value is converted to.
        /// </param>
        /// <param name="value">
        /// The value to be converted.
        /// </param>
        public static int ConvertTimeUnits(Enums.Enums.TimeUnit originTimeUnit, Enums.Enums.TimeUnit destinationTimeUnit, int value)
        {
            // Zero and negative values are rejected. A positive value can still end up as zero
            // when going to a coarser unit. For example, 500 ms to seconds gives 0, and 90 seconds
            // to minutes gives 1.
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, ExceptionMessages.NumberLessThanOrEqualToZero);
            }

            // Each helper takes a value in the unit it is named after and returns it in
            // destinationTimeUnit. Going to a finer unit multiplies, so 2 hours to seconds is 2 ×
            // 60 × 60 = 7200.
            return originTimeUnit switch
            {
                Enums.Enums.TimeUnit.Milliseconds => ConvertFromMilliseconds(destinationTimeUnit, value),
                Enums.Enums.TimeUnit.Seconds => ConvertFromSeconds(destinationTimeUnit, value),
                Enums.Enums.TimeUnit.Minutes => ConvertFromMinutes(destinationTimeUnit, value),
                Enums.Enums.TimeUnit.Hours => ConvertFromHours(destinationTimeUnit, value),
                Enums.Enums.TimeUnit.Days => ConvertFromDays(destinationTimeUnit, value),
                Enums.Enums.TimeUnit.Years => ConvertFromYears(destinationTimeUnit, value),
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Converts time units to a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="timeUnit">
        /// The <see cref="Enums.Enums.TimeUnit"/>.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public static TimeSpan ConvertTimeUnits(Enums.Enums.TimeUnit timeUnit, int value) => timeUnit switch
        {
            Enums.Enums.TimeUnit.Milliseconds => TimeSpan.FromMilliseconds(value),
            Enums.Enums.TimeUnit.Seconds => TimeSpan.FromSeconds(value),
            Enums.Enums.TimeUnit.Minutes => TimeSpan.FromMinutes(value),
            Enums.Enums.TimeUnit.Hours => TimeSpan.FromHours(value),
            Enums.Enums.TimeUnit.Days => TimeSpan.FromDays(value),
            Enums.Enums.TimeUnit.Years => TimeSpan.FromDays(DaysPerYear * value),
            _ => throw new NotImplementedException(),
        };
    }
}
