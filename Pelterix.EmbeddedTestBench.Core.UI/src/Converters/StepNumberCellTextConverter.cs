using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Numbers a row by its place in the grid: the values are the row and the grid's items.
/// </summary>
public sealed class StepNumberCellTextConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Length < 2 || values[1] is not System.Collections.IEnumerable items)
        {
            return string.Empty;
        }

        var index = items.Cast<object>().ToList().IndexOf(values[0]);
        return index < 0 ? string.Empty : (index + 1).ToString(culture);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
