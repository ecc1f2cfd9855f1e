using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Tells whether a row holds further rows (a specification run or a case); the values are the row's item and its depth.
/// </summary>
public sealed class TreeChildCountToVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        => values.Length > 0 && values[0] is Interfaces.Tests.ITestExecutable and not Interfaces.Tests.Steps.ITestStepExecution;

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
