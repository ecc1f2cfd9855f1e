using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools
{
    /// <summary>
    /// A helper class to have a string double respresentation.
    /// </summary>
    public static class NumberStringHelper
    {
        /// <summary>
        /// Gets a string that can be used as an editing string to a double value.
        /// </summary>
        public static string DoubleWithOptionalNumberDecimalSeparator(double value, bool addNumberDecimalSeparator)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentException(ExceptionMessages.DoubleIsNaNOrInfinity, nameof(value));
            }

            // The current culture formats the number and also supplies the appended separator, so
            // both agree. For example, 3 gives "3," under de-DE and "3." under en-US.
            string currentThreadEditingDoubleString = value.ToString(Thread.CurrentThread.CurrentCulture);

            return addNumberDecimalSeparator
                ? currentThreadEditingDoubleString + NumberFormatInfo.CurrentInfo.NumberDecimalSeparator
                : currentThreadEditingDoubleString;
        }

        /// <summary>
        /// Gets a value indicating that a value ends with the number decimal separator.
        /// </summary>
        public static bool EndsWithNumberDecimalSeparator(string value)
        {
            // Null gives false instead of throwing. The separator is the current culture's, the
            // same one DoubleWithOptionalNumberDecimalSeparator appends.
            return value != null && value.EndsWith(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, StringComparison.CurrentCulture);
        }
    }
}
