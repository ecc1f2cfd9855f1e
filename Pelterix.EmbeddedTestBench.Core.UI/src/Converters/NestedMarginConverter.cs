using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Indents a row by its depth in the tree of specification, case and step.
/// </summary>
public sealed class NestedMarginConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => new Thickness((value is int depth ? depth : 0) * 16, 0, 0, 0);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
