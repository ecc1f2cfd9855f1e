using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Passes the enabled state of a row to a check box and back; a missing state shows as unchecked.
/// </summary>
public sealed class CheckBoxConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value as bool? ?? false;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value as bool? ?? false;
}
