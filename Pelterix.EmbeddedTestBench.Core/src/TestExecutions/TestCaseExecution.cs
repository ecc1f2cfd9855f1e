using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Test execution information for a test case.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestCaseExecution : ModelBase, ITestCaseExecution
{
    private TestExecutionState state;
    /// <summary>
    /// IsReference keeps object identity, so the runs, each built with this execution, serialize
    /// without copies or endless cycles. The serializer does not run the constructor and fills this
    /// field directly.
    /// </summary>
    [DataMember]
    private readonly ObservableCollection<ITestCaseExecutionRun> testCaseExecutionRuns;
    private float progress;

    /// <summary>
    /// Initializes a new instance of <see cref="TestCaseExecution"/>.
    /// </summary>
    /// <param name="testCase">Test case which this execution data belongs to.</param>
    /// <exception cref="ArgumentNullException">Test case is null.</exception>
    public TestCaseExecution(ITestCase testCase)
    {
        ArgumentNullException.ThrowIfNull(testCase, nameof(testCase));
        TestCase = testCase;
        // The list always holds at least one run, because Reset and GetReferencedHardwareTypes
        // index element 0.
        testCaseExecutionRuns = new ObservableCollection<ITestCaseExecutionRun>
        {
            new TestCaseExecutionRun(this, "First Run")
        };
        state = TestExecutionState.Pending;
    }

    /// <inheritdoc />
    [DataMember]
    public ITestCase TestCase { get; private set; }

    /// <inheritdoc />
    [DataMember]
    public TestExecutionState State
    {
        get => state;
        set => SetProperty(ref state, value);
    }

    /// <inheritdoc />
    public ObservableCollection<ITestCaseExecutionRun> TestCaseExecutionRuns => testCaseExecutionRuns;

    /// <inheritdoc />
    public string ActualResult => string.Empty;

    /// <summary>
    /// Gets used for the progressbar
    /// </summary>
    public float Progress
    {
        get => progress;
        private set
        {
            // Notifies only on a change larger than 0.00001, so setting the same value raises no
            // event.
            if (Math.Abs(progress - value) > 0.00001)
            {
                progress = value;
                InvokePropertyChanged(nameof(Progress));
            }
        }
    }

    /// <inheritdoc />
    public void Reset()
    {
        State = TestExecutionState.Pending;
        // Cleared so a stop request from the last execution does not end the next WithoutDemand
        // loop.
        TestCase.StopRepeating = false;
        Progress = 0;
        testCaseExecutionRuns[0].Reset();
        // Keeps the first run instance and drops every retry, raising one CollectionChanged per
        // removal.
        while (testCaseExecutionRuns.Count > 1)
        {
            testCaseExecutionRuns.RemoveAt(1);
        }
    }

    /// <inheritdoc />
    public async Task ExecuteAsync(ITestExecutionContext context, ITestExecutionWriter testExecutionWriter, ITestProgressReporter progressReporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(context, nameof(context));
        ArgumentNullException.ThrowIfNull(testExecutionWriter, nameof(testExecutionWriter));
        ArgumentNullException.ThrowIfNull(progressReporter, nameof(progressReporter));

        if (TestCase.IsEnabled == false)
        {
            State = TestExecutionState.Skipped;
            return;
        }

        ITestCaseExecutionRun currentRun = testCaseExecutionRuns[0];

        bool cont = true;
        // Counts the runs done so far. Retries are named "Retry 1", "Retry 2" and so on, and
        // Numbered mode gets 1 after the first run and 2 after the first retry.
        int pos = 1;
        while (cont)
        {
            cont = false;

            Progress = 0;
            await currentRun.ExecuteAsync(context, testExecutionWriter, progressReporter, cancellationToken).ConfigureAwait(true);
            // Progress jumps from 0 to 100 per run, with no values in between.
            Progress = 100;

            // A failure still asks whether to repeat. Only cancellation leaves the loop at once.
            if (currentRun.State == TestExecutionState.Failed)
            {
                State = TestExecutionState.Failed;
            }
            else if (currentRun.State == TestExecutionState.Cancelled)
            {
                State = TestExecutionState.Cancelled;
                break;
            }

            if (TestCase.Repeat)
            {
                // An unrecognised mode means no repetition.
                bool repeat = TestCase.RepeatMode switch
                {
                    RepeatMode.OnDemand => context.RepeatTestCaseOnDemand(TestCase.DisplayName),
                    RepeatMode.WithoutDemand => context.RepeatTestCaseWithoutDemand(TestCase.DisplayName, TestCase.StopRepeating),
                    RepeatMode.NumberedRepetition => context.RepeatTeastCaseNumbered(TestCase.DisplayName, TestCase.SelectedRepetitions, pos),
                    _ => false
                };
                if (repeat)
                {
                    cont = true;
                    ITestCaseExecutionRun nextRun = new TestCaseExecutionRun(this, "Retry " + pos);
                    // The repeat is written before the retry run executes.
                    testExecutionWriter.PostTestCaseRepeat(pos);
                    ++pos;
                    currentRun = nextRun;
                    testCaseExecutionRuns.Add(nextRun);
                    // The collection raises its own CollectionChanged. This also notifies bindings
                    // to the property itself.
                    InvokePropertyChanged(nameof(TestCaseExecutionRuns));
                }
            }
        }
        // The final state counts every run. All Skipped gives Skipped, and all Passed or Skipped
        // gives Passed. Otherwise State keeps its earlier value, e.g. Failed for runs Failed then
        // Passed.
        if (testCaseExecutionRuns.All(testExecution => testExecution.State == TestExecutionState.Skipped))
        {
            State = TestExecutionState.Skipped;
        }
        else if (testCaseExecutionRuns.All(testStepExecution => testStepExecution.State is TestExecutionState.Passed or TestExecutionState.Skipped))
        {
            State = TestExecutionState.Passed;
        }
    }

    /// <inheritdoc />
    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string?>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider, nameof(decider));
#pragma warning disable CS0618 // Typ oder Element ist veraltet
        ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
#pragma warning restore CS0618 // Typ oder Element ist veraltet
        // Checked once here. The later calls receive the token themselves.
        cancellationToken.ThrowIfCancellationRequested();

        exporter.CreateKeyValue(nameof(ID), ID.ToString(), cancellationToken);

        exporter.CreateKeyValue(nameof(State), state.GetDisplayName(), cancellationToken);
        exporter.CreateKeyValue(nameof(ActualResult), ActualResult.ToString(), cancellationToken);

        TestCase.WriteToXml(decider, parameters, exporter, cancellationToken);

        exporter.StartElement(StringLUT.Export_TestCaseExecutionRuns);
        // Only runs the decider accepts are written, each in its own element. The outer element is
        // written even when none qualify.
        foreach (ITestCaseExecutionRun exportable in TestCaseExecutionRuns.Where(decider.ShouldBeExported))
        {
            exporter.StartElement(nameof(TestCaseExecutionRun));
            exportable.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }
        exporter.WriteEndElement();
    }

    /// <inheritdoc />
    public IEnumerable<IHardwareType> GetReferencedHardwareTypes() => testCaseExecutionRuns[0].GetReferencedHardwareTypes();
}
