using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Shows the actual result of a row; the values are the result and the plan's language.
/// </summary>
public sealed class TestStepActualResultConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        => values.Length > 0 && values[0] is string text ? text : string.Empty;

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
