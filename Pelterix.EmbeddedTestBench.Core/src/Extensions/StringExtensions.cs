using System.Globalization;

namespace Pelterix.EmbeddedTestBench.Core.Extensions;

/// <summary>
/// Extension methods for strings.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Formats the string with the given arguments in the current culture, like
    /// <see cref="string.Format(IFormatProvider, string, object[])"/>.
    /// </summary>
    public static string Format(this string format, params object[] args)
        => string.Format(CultureInfo.CurrentCulture, format, args);
}
