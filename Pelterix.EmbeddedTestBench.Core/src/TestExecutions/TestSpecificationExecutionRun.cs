/*
 * Executes one copy of a test specification as a single run. The constructor deep-copies the
 * parent's specification and creates one test case execution per test case, and ExecuteAsync runs
 * them in list order. Around each case the writer is told before and after execution, and progress
 * advances as a fraction of the cases done. A failed case stops the run and a cancelled one does
 * not; the run's state is then derived from all case states.
 */
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;


/// <summary>
/// IsReference preserves identity, which the serialized back-reference to the parent execution
/// needs, since that parent also serializes its runs.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestSpecificationExecutionRun : ModelBase, ITestSpecificationExecutionRun
{
    #region Fields

    private TestExecutionState state;
    private float progress;
    private string displayName;


    [DataMember]
    private readonly List<ITestCaseExecution> testCaseExecutions;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the test specification execution.
    /// </summary>
    [DataMember]
    public ITestSpecificationExecution TestSpecificationExecution { get; private set; }

    /// <summary>
    /// Reads the copy taken in the constructor, so ExecuteAsync checks this run's own IsEnabled
    /// rather than the parent's specification.
    /// </summary>
    private ITestSpecification TestSpecification => this.testSpecification;

    /// <inheritdoc />
    [DataMember]
    public TestExecutionState State
    {
        get => state;
        set => SetProperty(ref state, value);
    }

    /// <summary>
    /// Serialized so the run keeps its own specification copy.
    /// </summary>
    [DataMember] private readonly ITestSpecification testSpecification;


    /// <inheritdoc />
    [DataMember]
    public string DisplayName
    {
        get => displayName;
        set => SetProperty(ref displayName, value);
    }

    /// <inheritdoc />
    public IReadOnlyList<ITestCaseExecution> TestCases => this.testCaseExecutions.AsReadOnly();

    /// <inheritdoc />
    public string ActualResult => string.Empty;

    /// <inheritdoc />
    /// <remarks>Notification about changed property "Progress" is invoked only if the value changes by more than 0.00001. Otherwise no notification is invoked.</remarks>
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

    /// <summary>
    /// Initializes a new instance of the <see cref="TestSpecificationExecutionRun"/> class.
    /// </summary>
    /// <param name="testSpecificationExecution">The test specification execution.</param>
    /// <param name="displayName">The display name of the run.</param>
    /// <exception cref="System.ArgumentNullException">testSpecificationExecution</exception>
    public TestSpecificationExecutionRun(ITestSpecificationExecution testSpecificationExecution, string displayName)
    {
        this.TestSpecificationExecution = testSpecificationExecution ?? throw new System.ArgumentNullException(nameof(testSpecificationExecution));
        // The parent is null-checked on the line before because it is dereferenced here.
        this.testSpecification = testSpecificationExecution.TestSpecification.CreateDeepCopy(testSpecificationExecution.TestSpecification.TestProject);
        // The order of the copy's test cases fixes the execution order. An empty list is allowed
        // and leads to a Skipped run.
        this.testCaseExecutions = new List<ITestCaseExecution>(this.testSpecification.TestCases.Select(testCase => new TestCaseExecution(testCase)));
        state = TestExecutionState.Pending;
        this.displayName = displayName;
    }


    /// <inheritdoc />
    public void Reset()
    {
        Progress = 0.0f;
        State = TestExecutionState.Pending;

        // Only the case executions are reset; the specification copy and DisplayName stay as they
        // are.
        foreach (var testCaseExecution in testCaseExecutions)
        {
            testCaseExecution.Reset();
        }
    }

    /// <inheritdoc />
    public async System.Threading.Tasks.Task ExecuteAsync(ITestExecutionContext context, ITestExecutionWriter testExecutionWriter, ITestProgressReporter progressReporter, System.Threading.CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(context, nameof(context));
        System.ArgumentNullException.ThrowIfNull(testExecutionWriter, nameof(testExecutionWriter));
        System.ArgumentNullException.ThrowIfNull(progressReporter, nameof(progressReporter));

        /* First check whether TestSpecification has own state. In this case we don't need to execute */
        if (TestSpecification.IsEnabled.HasValue)
        {
            if (!TestSpecification.IsEnabled.Value)
            {
                State = TestExecutionState.Skipped;
                return;
            }
        }

        // Checked after the enabled test, so a disabled run is marked Skipped even when
        // cancellation was already requested.
        cancellationToken.ThrowIfCancellationRequested();

        // A float counter keeps the division fractional. With 4 cases, progress before each case
        // is 0, 0.25, 0.5 and 0.75, where integer division would give 0 every time.
        float numberOfAlreadyExecutedTestCases = 0.0f;
        int numberOfTestCases = testCaseExecutions.Count;
        for (int i = 0; i < numberOfTestCases; i++)
        {
            var currentTestCaseExecution = testCaseExecutions[i];

            //Report progress
            Progress = numberOfAlreadyExecutedTestCases / numberOfTestCases;

            // The writer gets the zero-based case index and the total count, both here and after
            // execution.
            testExecutionWriter.WriteBeforeExecution(currentTestCaseExecution, i, numberOfTestCases);

            await currentTestCaseExecution.ExecuteAsync(context, testExecutionWriter, progressReporter, cancellationToken).ConfigureAwait(true);

            testExecutionWriter.WriteAfterExecution(currentTestCaseExecution, i, numberOfTestCases);

            numberOfAlreadyExecutedTestCases += 1.0f;

            // A cancelled case only marks the run, and the loop goes on to the next case. A failed
            // case breaks, so later cases are not executed in this pass.
            if (currentTestCaseExecution.State == TestExecutionState.Cancelled)
            {
                State = TestExecutionState.Cancelled;
            }
            else if (currentTestCaseExecution.State == TestExecutionState.Failed)
            {
                State = TestExecutionState.Failed;
                break;
            }
        }

        /* If all test cases are skipped -> TestSpecificationExecutionRun is skipped */
        if ( this.testCaseExecutions.All( testExecution => testExecution.State == TestExecutionState.Skipped ) )
        {
            // All returns true for an empty list, so a run without test cases ends here as
            // Skipped.
            State = TestExecutionState.Skipped;
        } 
        /* If all test cases are skipped or successful -> TestSpecificationExecutionRun is successful */
        else if (this.testCaseExecutions.All(testStepExecution =>
                     testStepExecution.State == TestExecutionState.Passed ||
                     testStepExecution.State == TestExecutionState.Skipped))
        {
            // Otherwise State stays as the loop left it, for example Failed after a break or
            // Cancelled.
            State = TestExecutionState.Passed;
        }
    }

    /// <inheritdoc />
    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(decider, nameof(decider));
        System.ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
        cancellationToken.ThrowIfCancellationRequested();

        // Written in this order: DisplayName, ID, then the display name of State as ActualResult.
        // The cases the decider accepts follow, each in its own element inside one collection
        // element.
        exporter.CreateKeyValue("DisplayName", DisplayName, cancellationToken);
        exporter.CreateKeyValue("ID", ID.ToString(), cancellationToken);

        exporter.CreateKeyValue("ActualResult", State.GetDisplayName(), cancellationToken);

        exporter.StartElement(StringLUT.Export_TestCaseExecutions);
        foreach (var execution in this.testCaseExecutions.Where(decider.ShouldBeExported))
        {
            exporter.StartElement("TestCaseExecution");
            execution.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }

        exporter.WriteEndElement();
    }

    /// <inheritdoc />
    public IEnumerable<IHardwareType> GetReferencedHardwareTypes()
    {
        // SelectMany is deferred, so the cases are queried only when the result is enumerated.
        // Types referenced by several cases are not deduplicated.
        return this.testCaseExecutions.SelectMany(testCase => testCase.GetReferencedHardwareTypes());
    }
    #endregion
}
