/*
 * Declares the test runner window's routed commands as static instances created once per program,
 * so every binding refers to the same objects. Each command carries its property name and this
 * class as its owner type. What a command does is decided by the handlers the window attaches.
 */
using System.Windows.Input;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.Views;

/// <summary>
/// The commands of the test runner window; the window binds them to its handlers.
/// </summary>
public static class TestRunnerViewModel
{
    /// <summary>
    /// nameof keeps each command's Name equal to its property name, so renaming the property also
    /// renames the command.
    /// </summary>
    public static RoutedCommand CommandStart { get; } = new(nameof(CommandStart), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandStop { get; } = new(nameof(CommandStop), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandConfirmSignal { get; } = new(nameof(CommandConfirmSignal), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandShowDetails { get; } = new(nameof(CommandShowDetails), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandOpen { get; } = new(nameof(CommandOpen), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandSave { get; } = new(nameof(CommandSave), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandSaveMapper { get; } = new(nameof(CommandSaveMapper), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandStartFastReportExport { get; } = new(nameof(CommandStartFastReportExport), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandStopTestCase { get; } = new(nameof(CommandStopTestCase), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandStopTestSpecification { get; } = new(nameof(CommandStopTestSpecification), typeof(TestRunnerViewModel));

    public static RoutedCommand CommandStopLoop { get; } = new(nameof(CommandStopLoop), typeof(TestRunnerViewModel));
}
