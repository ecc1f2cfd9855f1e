using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

/// <summary>
/// The test runner: loads a test plan, runs it with a <see cref="WpfTestExecutionContext" />, shows
/// every specification run, test case run and test step as a row, and saves the results.
/// </summary>
internal sealed class TestRunnerSpecificationViewModel : INotifyPropertyChanged, ISignalAwaiter, IDisposable
{
    private readonly UiPluginLoader uiPluginLoader;
    private readonly Stopwatch stopwatch = new();
    private OpenedItemReference<TestPlan>? testPlanReference;
    private CancellationTokenSource? cancellationTokenSource;
    private TaskCompletionSource? signal;
    private TestRunnerRowModel? selectedItem;
    private bool disposed;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raised when a run of the test plan has ended, passed, failed or cancelled.
    /// </summary>
    public event EventHandler? TestExecutionFinished;

    public IMenuProvider MenuProvider { get; }

    /// <summary>
    /// Set when the runner was started for automated runs.
    /// </summary>
    public bool IsAutomationMode { get; }

    public bool LogLevelIsWarnings { get; set; }

    public TestRunnerTestHandler TestHandler { get; } = new();

    public TestRunnerLanguageSelection IsSupportedLanguage { get; } = new();

    public TestPlan? TestPlan => testPlanReference?.LoadedItem;

    public string? TestPlanFilePath => testPlanReference?.FilePath;

    public bool IsRunning { get; private set; }

    public bool IsWaitingForSignal => signal is not null;

    public TimeSpan ElapsedTime => stopwatch.Elapsed;

    public TestRunnerRowModel? SelectedItem
    {
        get => selectedItem;
        set
        {
            selectedItem = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItem)));
        }
    }

    public TestRunnerSpecificationViewModel(IMenuProvider menuProvider, UiPluginLoader uiPluginLoader, bool isAutomationMode)
    {
        MenuProvider = menuProvider ?? throw new ArgumentNullException(nameof(menuProvider));
        this.uiPluginLoader = uiPluginLoader ?? throw new ArgumentNullException(nameof(uiPluginLoader));
        IsAutomationMode = isAutomationMode;
        IsSupportedLanguage.Update(CultureInfo.CurrentUICulture);
        // The plugins' texts are resources of their own: load them for the start-up language.
        this.uiPluginLoader.ChangeLanguage(CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// Opens the test plan file and shows its rows.
    /// </summary>
    /// <exception cref="ArgumentException">If the file can't be opened or read as a test plan.</exception>
    public void LoadNewTestPlan(string fileName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fileName);

        if (IsRunning)
        {
            throw new InvalidOperationException(Resources.EditorText.TestRunnerRunning);
        }

        var filePath = Path.GetFullPath(fileName);
        if (string.Equals(testPlanReference?.FilePath, filePath, StringComparison.OrdinalIgnoreCase))
        {
            // The open plan keeps its file open: let it go, else the file can't be opened again.
            testPlanReference!.Dispose();
            testPlanReference = null;
            RebuildRows();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestPlan)));
        }

        var reference = new OpenedItemReference<TestPlan>(filePath, uiPluginLoader);
        try
        {
            reference.Load();
        }
        catch (Exception exception) when (exception is System.Runtime.Serialization.SerializationException or System.Xml.XmlException or InvalidDataException or IOException)
        {
            reference.Dispose();
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.EditorText.TestRunnerTestPlanCantBeRead, fileName), nameof(fileName), exception);
        }

        testPlanReference?.Dispose();
        testPlanReference = reference;
        RebuildRows();
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TestPlan)));
    }

    /// <summary>
    /// Runs the loaded test plan on a worker thread; <see cref="TestExecutionFinished" /> tells the end.
    /// </summary>
    public async Task StartAsync()
    {
        var testPlan = TestPlan ?? throw new InvalidOperationException(Resources.EditorText.TestRunnerNoTestPlan);
        var context = new WpfTestExecutionContext(uiPluginLoader, testPlanReference!.FilePath, this);

        cancellationTokenSource = new CancellationTokenSource();
        IsRunning = true;
        testPlan.Reset();
        RebuildRows();
        stopwatch.Restart();

        try
        {
            var token = cancellationTokenSource.Token;
            await Task.Run(() => testPlan.ExecuteAsync(context, this, new TestExecutionTraceWriter(), new CurrentThreadProgressReporter(), token))
                .ConfigureAwait(true);
        }
        catch (TestFailedException testFailedException)
        {
            // expected when a step that aborts on failure fails
            Trace.TraceInformation(testFailedException.ToString());
        }
        catch (OperationCanceledException)
        {
            Trace.TraceInformation("The test run was stopped.");
        }
        finally
        {
            stopwatch.Stop();
            IsRunning = false;
            signal = null;
            cancellationTokenSource.Dispose();
            cancellationTokenSource = null;
            TestExecutionFinished?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Cancels the running test plan.
    /// </summary>
    public void Stop() => cancellationTokenSource?.Cancel();

    /// <summary>
    /// Lets a step that waits for the tester's signal continue.
    /// </summary>
    public void ConfirmSignal()
    {
        var waitingSignal = signal;
        signal = null;
        waitingSignal?.TrySetResult();
    }

    /// <inheritdoc />
    public async Task Wait(CancellationToken cancellationToken)
    {
        var newSignal = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        signal = newSignal;
        Application.Current?.Dispatcher.BeginInvoke(System.Windows.Input.CommandManager.InvalidateRequerySuggested);

        await newSignal.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
    }

    public void StopTestCaseLoop() => TestPlan?.StopCurrentTestCaseLoop();

    public void StopTestSpecificationLoop() => TestPlan?.StopCurrentTestSpecificationLoop();

    /// <summary>
    /// Writes the test plan with its results back to its file.
    /// </summary>
    public void SaveTestPlan() => testPlanReference?.Save(true, false);

    /// <summary>
    /// Writes the COM port mappers of the plan's hardware as JSON, as the command line's
    /// exportHardwareMapper does.
    /// </summary>
    public void SaveMapper(string jsonFilePath)
    {
        var testPlan = TestPlan ?? throw new InvalidOperationException(Resources.EditorText.TestRunnerNoTestPlan);
        var mappers = testPlan.GetReferencedHardwareTypes()
            .Select(hardwareType => hardwareType.CreateMapperIfAvailable())
            .Where(mapper => mapper is not null)
            .Distinct()
            .ToList();

        File.WriteAllText(jsonFilePath, JsonSerializer.Serialize(mappers, new JsonSerializerOptions { WriteIndented = true }));
    }

    /// <summary>
    /// The UI metadata of the step shown in the selected row, if it has a results window.
    /// </summary>
    public ITestStepTypeUiMetadata? GetSelectedStepMetadataWithDetails()
    {
        if (SelectedItem?.Item is not ITestStepExecution stepExecution)
        {
            return null;
        }

        var provider = uiPluginLoader.GetTestStepTypeUiProvider();
        var id = stepExecution.TestStep.GetTestStepTypeMetadata().ID;

        return provider.ExistsInCache(id) && provider.GetFromCache(id) is { HasResultDetailsControl: true } metadata ? metadata : null;
    }

    /// <summary>
    /// Opens the results window of the selected step.
    /// </summary>
    public void ShowDetails(Window owner)
    {
        if (GetSelectedStepMetadataWithDetails() is { } metadata && SelectedItem?.Item is ITestStepExecution stepExecution)
        {
            var window = metadata.CreateWindowForTestStepTypeDetailResults(stepExecution.TestStep.StepTypeObject, stepExecution,
                uiPluginLoader.GetResultsGuidResolver(), owner, stepExecution.TestStep.DisplayName);
            window.ShowDialog();
        }
    }

    /// <summary>
    /// Switches the texts of the runner and of the UI plugins to <paramref name="culture" />.
    /// </summary>
    public void ChangeLanguage(CultureInfo culture)
    {
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;

        uiPluginLoader.ChangeLanguage(culture);
        TestHandler.TestSpecification.Settings.Language = culture;
        IsSupportedLanguage.Update(culture);
    }

    /// <summary>
    /// Lists the rows again: a specification run, below it its test case runs and below these
    /// their steps. Runs added by repetitions are followed.
    /// </summary>
    private void RebuildRows()
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            dispatcher.Invoke(RebuildRows);
            return;
        }

        var parts = TestHandler.TestSpecification.Parts;
        foreach (var row in parts)
        {
            row.Dispose();
        }

        parts.Clear();

        if (TestPlan is not { } testPlan)
        {
            return;
        }

        foreach (var specificationExecution in testPlan.ExecutableElements)
        {
            specificationExecution.TestSpecificationExecutionRuns.CollectionChanged -= OnRunsChanged;
            specificationExecution.TestSpecificationExecutionRuns.CollectionChanged += OnRunsChanged;

            foreach (var specificationRun in specificationExecution.TestSpecificationExecutionRuns)
            {
                var specification = specificationExecution.TestSpecification;
                parts.Add(new TestRunnerRowModel(specificationRun, 0, $"{specification.DisplayName} {specificationRun.DisplayName}".Trim(),
                    specification.Description, string.Empty));

                foreach (var caseExecution in specificationRun.TestCases)
                {
                    caseExecution.TestCaseExecutionRuns.CollectionChanged -= OnRunsChanged;
                    caseExecution.TestCaseExecutionRuns.CollectionChanged += OnRunsChanged;

                    foreach (var caseRun in caseExecution.TestCaseExecutionRuns)
                    {
                        var testCase = caseExecution.TestCase;
                        parts.Add(new TestRunnerRowModel(caseRun, 1, $"{testCase.DisplayName} {caseRun.DisplayName}".Trim(),
                            testCase.Description, string.Empty));

                        if (caseRun is TestCaseExecutionRun run)
                        {
                            foreach (var stepExecution in run.TestSteps)
                            {
                                var step = stepExecution.TestStep;
                                parts.Add(new TestRunnerRowModel(stepExecution, 2, step.DisplayName, step.Description,
                                    step.ExpectedResultDescription));
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnRunsChanged(object? sender, NotifyCollectionChangedEventArgs e) => RebuildRows();

    public void Dispose()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        cancellationTokenSource?.Cancel();
        foreach (var row in TestHandler.TestSpecification.Parts)
        {
            row.Dispose();
        }

        testPlanReference?.Dispose();
    }
}

/// <summary>
/// What the grid of the runner binds to (TestHandler.TestSpecification.Parts and .Settings).
/// </summary>
internal sealed class TestRunnerTestHandler
{
    public TestRunnerPartsModel TestSpecification { get; } = new();
}

/// <summary>
/// The rows of the runner's grid and the settings they are shown with.
/// </summary>
internal sealed class TestRunnerPartsModel
{
    public ObservableCollection<TestRunnerRowModel> Parts { get; } = new();

    public TestRunnerDisplaySettings Settings { get; } = new();
}

/// <summary>
/// The language the rows are shown in; the converters are asked again when it changes.
/// </summary>
internal sealed class TestRunnerDisplaySettings : INotifyPropertyChanged
{
    private CultureInfo language = CultureInfo.CurrentUICulture;

    public event PropertyChangedEventHandler? PropertyChanged;

    public CultureInfo Language
    {
        get => language;
        set
        {
            language = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Language)));
        }
    }
}

/// <summary>
/// Which of the supported languages is selected, for the check marks of the language menu.
/// </summary>
internal sealed class TestRunnerLanguageSelection : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    // Public setters: the menu items' IsChecked binds two-way by default, and a two-way binding
    // throws on a property without a public setter.
    public bool German { get; set; }

    public bool English { get; set; }

    public void Update(CultureInfo culture)
    {
        German = culture.TwoLetterISOLanguageName == "de";
        English = culture.TwoLetterISOLanguageName == "en";
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(German)));
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(English)));
    }
}
