/*
 * Turns a row's name into single-line text for a grid cell.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Shows the name of a row on one line.
/// </summary>
public sealed class TestStepNameConverter : IValueConverter
{
    /// <summary>
    /// Only Environment.NewLine sequences are replaced, so "Set\r\nvoltage" becomes "Set voltage".
    /// A non-string value gives empty text.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is string name ? name.Replace(Environment.NewLine, " ", StringComparison.Ordinal) : string.Empty;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
