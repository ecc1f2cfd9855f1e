using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;


/// <summary>
/// One run (the first run or a repeat) of a test case: executes its steps in order.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestCaseExecutionRun : ModelBase, ITestCaseExecutionRun
{
    #region Fields

    private TestExecutionState state;
    private float progress;
    private string displayName;

    /// <summary>
    /// This run's own deep copy of the test case, not TestCaseExecution.TestCase. IsEnabled and the
    /// steps are read from it.
    /// </summary>
    [DataMember]
    private readonly ITestCase testCase;

    [DataMember]
    private readonly List<ITestStepExecution> testStepExecutions;
    #endregion

    #region Properties

    /// <summary>
    /// Back-reference to the owning execution. IsReference on both classes lets this cycle
    /// serialize.
    /// </summary>
    [DataMember]
    public ITestCaseExecution TestCaseExecution { get; private set; }

    [DataMember]
    public TestExecutionState State
    {
        get => state;
        set => SetProperty(ref state, value);
    }

    [DataMember]
    public string DisplayName
    {
        get => displayName;
        set => SetProperty(ref displayName, value);
    }

    public IReadOnlyList<ITestStepExecution> TestSteps => this.testStepExecutions.AsReadOnly();

    public string ActualResult => string.Empty;

    public float Progress
    {
        get => progress;
        private set
        {
            if (System.Math.Abs(progress - value) > 0.00001)
            {
                progress = value;
                InvokePropertyChanged();
            }
        }
    }

    #endregion

    #region ctor

    public TestCaseExecutionRun(ITestCaseExecution testCaseExecution, string displayName)
    {
        this.TestCaseExecution = testCaseExecution ?? throw new System.ArgumentNullException(nameof(testCaseExecution));
        // As in the specification run, each run works on its own deep copy of the test case, so
        // the outputs of one run stay apart from the other runs.
        this.testCase = testCaseExecution.TestCase.CreateDeepCopy(testCaseExecution.TestCase.TestSpecification);
        // One step execution per step of the copy, in the same order. A test case with no steps
        // gives an empty list.
        this.testStepExecutions = new List<ITestStepExecution>(this.testCase.TestSteps.Select(testStep => new TestStepExecution(testStep)));
        state = TestExecutionState.Pending;
        this.displayName = displayName;
    }

    public void Reset()
    {
        Progress = 0.0f;
        State = TestExecutionState.Pending;

        foreach (var testStepExecution in testStepExecutions)
        {
            testStepExecution.Reset();
        }
    }

    public async Task ExecuteAsync(ITestExecutionContext context, ITestExecutionWriter testExecutionWriter, ITestProgressReporter progressReporter, CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(context, nameof(context));
        System.ArgumentNullException.ThrowIfNull(testExecutionWriter, nameof(testExecutionWriter));
        System.ArgumentNullException.ThrowIfNull(progressReporter, nameof(progressReporter));

        // A disabled test case is not executed.
        if (testCase.IsEnabled == false)
        {
            // Only an explicit false skips, and null (inherit) runs. The steps are reset, not
            // executed.
            State = TestExecutionState.Skipped;
            foreach (var testStepExecution in testStepExecutions)
            {
                testStepExecution.Reset();
            }
            return;
        }

        // Checked before State becomes Running, so a cancelled token throws
        // OperationCanceledException and leaves State unchanged.
        cancellationToken.ThrowIfCancellationRequested();
        State = TestExecutionState.Running;

        int numberOfTestSteps = testStepExecutions.Count;
        for (int i = 0; i < numberOfTestSteps; i++)
        {
            var currentTestStepExecution = testStepExecutions[i];

            // Progress runs from 0 to 1 here, unlike the 0 to 100 of TestCaseExecution. With 4
            // steps it goes 0, 0.25, 0.5, 0.75, then 1.
            Progress = (float)i / numberOfTestSteps;

            testExecutionWriter.WriteBeforeExecution(currentTestStepExecution, i, numberOfTestSteps);
            try
            {
                await currentTestStepExecution.ExecuteAsync(context, testExecutionWriter, progressReporter, cancellationToken).ConfigureAwait(true);
            }
            catch (TestFailedException)
            {
                // The step aborts the whole run; this run ends as failed before the exception
                // travels on.
                State = TestExecutionState.Failed;
                throw;
            }
            finally
            {
                // This runs in finally, so every step gets its after-call even when it throws,
                // including on abort and cancellation.
                testExecutionWriter.WriteAfterExecution(currentTestStepExecution, i, numberOfTestSteps);
            }

            // A failed step without abort-on-failure fails the run, and the next steps still run.
            if (currentTestStepExecution.State == TestExecutionState.Failed)
            {
                // Failed is set unconditionally and wins over Cancelled. A later Cancelled step
                // never replaces it.
                State = TestExecutionState.Failed;
            }
            else if (currentTestStepExecution.State == TestExecutionState.Cancelled && State != TestExecutionState.Failed)
            {
                State = TestExecutionState.Cancelled;
            }
        }

        Progress = 1.0f;

        // With no steps, All over the empty list is true, so the run ends Skipped. Failed and
        // Cancelled runs match neither test and keep their state.
        if (this.testStepExecutions.All(testExecution => testExecution.State == TestExecutionState.Skipped))
        {
            State = TestExecutionState.Skipped;
        }
        else if (this.testStepExecutions.All(testStepExecution =>
                     testStepExecution.State == TestExecutionState.Passed ||
                     testStepExecution.State == TestExecutionState.Skipped))
        {
            State = TestExecutionState.Passed;
        }
    }

    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(decider, nameof(decider));
        System.ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
        cancellationToken.ThrowIfCancellationRequested();

        exporter.CreateKeyValue("DisplayName", DisplayName, cancellationToken);
        exporter.CreateKeyValue("ID", ID.ToString(), cancellationToken);
        exporter.CreateKeyValue("ActualResult", State.GetDisplayName(), cancellationToken);

        exporter.StartElement("TestStepExecutions");
        foreach (var execution in this.testStepExecutions.Where(decider.ShouldBeExported))
        {
            exporter.StartElement("TestStepExecution");
            execution.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }

        exporter.WriteEndElement();
    }

    /// <summary>
    /// The result is lazy. A hardware type referenced by several steps can appear more than once.
    /// </summary>
    public IEnumerable<IHardwareType> GetReferencedHardwareTypes()
        => this.testStepExecutions.SelectMany(testStepExecution => testStepExecution.GetReferencedHardwareTypes());
    #endregion
}
