using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

/// <summary>
/// One row of the test runner's grid: a specification run, a test case run or a test step
/// execution, indented by <see cref="Depth" />. It follows the state of its item and records when
/// the item started and ended.
/// </summary>
public sealed class TestRunnerRowModel : INotifyPropertyChanged, IDisposable
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The executed element the row shows.
    /// </summary>
    public ITestExecutable Item { get; }

    public int Depth { get; }

    public string Name { get; }

    public string Description { get; }

    public string ExpectedResult { get; }

    /// <summary>
    /// Kept empty; the first column only reserves room.
    /// </summary>
    public string Expanded => string.Empty;

    public DateTime? RecordedStartTime { get; private set; }

    public DateTime? RecordedEndTime { get; private set; }

    public string ActualResult => Item.ActualResult;

    /// <summary>
    /// 0 open, 1 passed, 2 failed, 3 cancelled (ignored), 4 skipped; the grid colours rows by it.
    /// </summary>
    public int Status => Item.State switch
    {
        TestExecutionState.Passed => 1,
        TestExecutionState.Failed => 2,
        TestExecutionState.Cancelled => 3,
        TestExecutionState.Skipped => 4,
        _ => 0,
    };

    /// <summary>
    /// The enabled state of the step, case or specification; unticking leaves it out of the next
    /// run.
    /// </summary>
    public bool? IsEnabled
    {
        get => Item switch
        {
            ITestStepExecution stepExecution => stepExecution.TestStep.IsEnabled,
            ITestCaseExecutionRun caseRun => caseRun.TestCaseExecution.TestCase.IsEnabled,
            ITestSpecificationExecutionRun specificationRun => specificationRun.TestSpecificationExecution.TestSpecification.IsEnabled,
            _ => null,
        };
        set
        {
            switch (Item)
            {
                case ITestStepExecution stepExecution:
                    stepExecution.TestStep.IsEnabled = value ?? false;
                    break;
                case ITestCaseExecutionRun caseRun:
                    caseRun.TestCaseExecution.TestCase.IsEnabled = value;
                    break;
                case ITestSpecificationExecutionRun specificationRun:
                    specificationRun.TestSpecificationExecution.TestSpecification.IsEnabled = value;
                    break;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
        }
    }

    public TestRunnerRowModel(ITestExecutable item, int depth, string name, string description, string expectedResult)
    {
        Item = item ?? throw new ArgumentNullException(nameof(item));
        Depth = depth;
        Name = name ?? string.Empty;
        Description = description ?? string.Empty;
        ExpectedResult = expectedResult ?? string.Empty;

        Item.PropertyChanged += OnItemPropertyChanged;
    }

    private void OnItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ITestExecutable.State))
        {
            switch (Item.State)
            {
                case TestExecutionState.Running:
                    RecordedStartTime = DateTime.Now;
                    RecordedEndTime = null;
                    break;
                case TestExecutionState.Passed or TestExecutionState.Failed or TestExecutionState.Cancelled or TestExecutionState.Skipped:
                    RecordedStartTime ??= DateTime.Now;
                    RecordedEndTime = DateTime.Now;
                    break;
                default:
                    RecordedStartTime = null;
                    RecordedEndTime = null;
                    break;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RecordedStartTime)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RecordedEndTime)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
        }

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActualResult)));
    }

    public void Dispose()
    {
        Item.PropertyChanged -= OnItemPropertyChanged;
    }
}
