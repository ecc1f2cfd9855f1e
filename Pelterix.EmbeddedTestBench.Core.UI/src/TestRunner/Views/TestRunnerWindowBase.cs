/*
 * Gives the test runner window its command handlers. Each CanExecute reads the view model's state
 * (plan loaded, running, waiting for a signal, loop active), and each Executed forwards to the
 * view model, sometimes through a file dialog first. Starting a run also starts a half-second
 * timer whose ticks go to an overridable handler. The view model's TestExecutionFinished event
 * stops that timer and asks WPF to re-query the commands. The view model is set only by the
 * internal constructor; with the designer constructor it stays null, and every CanExecute then
 * yields false.
 */
using System.Globalization;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Pelterix.EmbeddedTestBench.Core.UI.Export.Views;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

using Timer = System.Timers.Timer;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.Views;

/// <summary>
/// The window of the test runner: the command handlers, the stopwatch and the language switch;
/// the layout is in the XAML of the derived window.
/// </summary>
public class TestRunnerWindowBase : Window, IDisposable
{
    /// <summary>
    /// While a run is going, this raises Elapsed every 500 ms. It has no SynchronizingObject, so
    /// the handler runs on a thread-pool thread, and an override that touches controls must go
    /// through the dispatcher.
    /// </summary>
    private readonly Timer timerElapsed = new(500);
    /// <summary>
    /// Makes a second Dispose call return early instead of disposing the timer and unsubscribing
    /// again.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The Executed handlers dereference this with '!'. They rely on their CanExecute partner
    /// having returned false when it is null.
    /// </summary>
    internal TestRunnerSpecificationViewModel? ViewModel { get; }

    /// <summary>
    /// The running time of the current or last test run.
    /// </summary>
    protected TimeSpan ElapsedTime => ViewModel?.ElapsedTime ?? TimeSpan.Zero;

    /// <summary>
    /// For the XAML designer only.
    /// </summary>
    public TestRunnerWindowBase()
    {
    }

    internal TestRunnerWindowBase(TestRunnerSpecificationViewModel viewModel, Window? owner)
    {
        // Throws before any event is hooked, so a failed construction leaves no subscription on
        // the view model.
        ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        Owner = owner;
        DataContext = viewModel;

        // This subscription keeps the window reachable from the view model until Dispose removes
        // it.
        viewModel.TestExecutionFinished += OnTestExecutionFinished;
        timerElapsed.Elapsed += TimerElapsed_Elapsed;
    }

    protected virtual void OnTestExecutionFinished(object? sender, EventArgs e)
    {
        // Posted to the window's dispatcher, so the re-query runs on the UI thread whatever thread
        // raised the event. Without it, WPF re-evaluates CanExecute only on the next input event,
        // so Start could stay disabled and Stop enabled after the run ends.
        timerElapsed.Stop();
        Dispatcher.BeginInvoke(CommandManager.InvalidateRequerySuggested);
    }

    /// <summary>
    /// Called on the timer's thread-pool thread, not the UI thread.
    /// </summary>
    protected virtual void TimerElapsed_Elapsed(object? sender, ElapsedEventArgs e)
    {
        // The derived window shows the time; nothing more to do here.
    }

    /// <summary>
    /// Switches the language of the runner and of the UI plugins.
    /// </summary>
    protected void ChangeLanguage(CultureInfo culture) => ViewModel?.ChangeLanguage(culture);

    /// <summary>
    /// A null view model fails the property pattern, so this yields false as well.
    /// </summary>
    protected void CommandStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { TestPlan: not null, IsRunning: false };

    /// <summary>
    /// The timer starts before the await so ticks cover the whole run. ConfigureAwait(true) resumes
    /// on the UI thread, and because the handler is async void, an exception from StartAsync is
    /// raised on the dispatcher.
    /// </summary>
    protected virtual async void CommandStart_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        timerElapsed.Start();
        await ViewModel!.StartAsync().ConfigureAwait(true);
    }

    protected void CommandStop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { IsRunning: true };

    protected void CommandStop_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.Stop();

    protected void CommandConfirmSignal_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { IsWaitingForSignal: true };

    protected void CommandConfirmSignal_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.ConfirmSignal();

    /// <summary>
    /// Calls into the view model on every re-query; a null view model or no selected step with
    /// details disables the command.
    /// </summary>
    protected void CommandShowDetails_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel?.GetSelectedStepMetadataWithDetails() is not null;

    protected void CommandShowDetails_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.ShowDetails(this);

    /// <summary>
    /// Loading is refused during a run, so the plan being executed is never replaced.
    /// </summary>
    protected void CommandOpen_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { IsRunning: false };

    protected void CommandOpen_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Filter = EditorText.TestRunnerTestPlanFilter };

        // ShowDialog returns bool?; both false and null count as cancelled.
        if (dialog.ShowDialog(this) != true)
        {
            return;
        }

        try
        {
            ViewModel!.LoadNewTestPlan(dialog.FileName);
        }
        catch (ArgumentException exception)
        {
            // Only ArgumentException is caught and shown as an error box; any other exception from
            // loading propagates.
            MessageBox.Show(this, exception.Message, EditorText.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    protected void CommandSave_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { TestPlan: not null, IsRunning: false };

    protected void CommandSave_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.SaveTestPlan();

    /// <summary>
    /// Unlike Save, saving the mapper is also allowed while a run is going.
    /// </summary>
    protected void CommandSaveMapper_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { TestPlan: not null };

    protected void CommandSaveMapper_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // DefaultExt appends ".json" when the user types a name without an extension.
        var dialog = new SaveFileDialog { Filter = EditorText.TestRunnerMapperFilter, DefaultExt = ".json" };

        if (dialog.ShowDialog(this) == true)
        {
            ViewModel!.SaveMapper(dialog.FileName);
        }
    }

    protected void CommandStartFastReportExport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel is { TestPlan: not null, IsRunning: false };

    protected void CommandStartFastReportExport_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // The export name is the plan's file name without its extension, for example "main" for a
        // plan file "main.plan". 'using' disposes the export window once the modal dialog has
        // closed.
        using var exportWindow = new FastReportTestPlanExportWindow(ViewModel!.TestPlan!,
            Path.GetFileNameWithoutExtension(ViewModel.TestPlanFilePath!), EditorText.TestRunnerExportTitle)
        {
            Owner = this,
        };
        exportWindow.ShowDialog();
    }

    protected void CommandStopTestCase_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel?.TestPlan is { TestCaseLoopActive: true };

    protected void CommandStopTestCase_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.StopTestCaseLoop();

    protected void CommandStopTestSpecification_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel?.TestPlan is { TestSpecificationLoopActive: true };

    protected void CommandStopTestSpecification_Executed(object sender, ExecutedRoutedEventArgs e) => ViewModel!.StopTestSpecificationLoop();

    /// <summary>
    /// Enabled when either the test case loop or the test specification loop is active.
    /// </summary>
    protected void CommandStopLoop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        => e.CanExecute = ViewModel?.TestPlan is { } testPlan && (testPlan.TestCaseLoopActive || testPlan.TestSpecificationLoopActive);

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        // Disposing the timer also stops further Elapsed ticks.
        timerElapsed.Dispose();

        if (ViewModel is not null)
        {
            ViewModel.TestExecutionFinished -= OnTestExecutionFinished;
        }

        GC.SuppressFinalize(this);
    }
}
