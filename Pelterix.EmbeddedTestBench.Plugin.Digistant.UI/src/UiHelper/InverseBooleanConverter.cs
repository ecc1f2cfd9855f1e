using System.Globalization;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;

/// <summary>
/// Turns <see langword="true" /> into <see langword="false" /> and back, e.g. to show the automatic
/// range selection of a setting as a "manual range selection" check box.
/// </summary>
public sealed class InverseBooleanConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is not true;

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is not true;
}
