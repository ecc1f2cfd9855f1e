using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Shows the description of a row on one line; the values are name, description and the plan's language.
/// </summary>
public sealed class TestStepDescriptionConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        => values.Length > 1 && values[1] is string text ? text.Replace(Environment.NewLine, " ", StringComparison.Ordinal) : string.Empty;

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
