/*
 * Maps a row's numeric status to a localized label for display.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Converters;

/// <summary>
/// Shows the status of a row (0 open, 1 passed, 2 failed, 3 ignored, 4 skipped) as text.
/// </summary>
public sealed class TestStepResultConverter : IValueConverter
{
    /// <summary>
    /// The constants match only a boxed int. An enum value, null, or any other number such as 0 or
    /// 7 falls to the open text.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value switch
        {
            1 => Resources.EditorText.TestRunnerStatusPassed,
            2 => Resources.EditorText.TestRunnerStatusFailed,
            3 => Resources.EditorText.TestRunnerStatusIgnored,
            4 => Resources.EditorText.TestRunnerStatusSkipped,
            _ => Resources.EditorText.TestRunnerStatusOpen,
        };

    /// <summary>
    /// The conversion is one-way, so a two-way binding on this converter would throw.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
