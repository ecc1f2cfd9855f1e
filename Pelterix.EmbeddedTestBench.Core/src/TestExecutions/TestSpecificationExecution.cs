/*
 * Runs one test specification as a sequence of runs and rolls their outcomes into one state. The
 * constructor creates a first run, which holds its own deep copy of the specification.
 * ExecuteAsync executes the current run. When the specification has Repeat set, it then asks the
 * execution context whether to go again, according to RepeatMode, and appends a new run for each
 * granted retry. A failed run ends the loop. Reset trims the list back to the first run, and
 * WriteToXml exports the specification followed by each run the decider selects.
 */
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pelterix.EmbeddedTestBench.Core.Resources;


namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;


/// <summary>
/// IsReference keeps object identity during data contract serialization, which the cycle between
/// this parent and each run's serialized back-reference to it needs.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestSpecificationExecution : ModelBase, ITestSpecificationExecution
{
    #region Fields

    private TestExecutionState state;
    private float progress;
    /// <summary>
    /// Serialized through the field because the exposing property is get-only. The list always
    /// holds at least the first run, which ExecuteAsync, Reset and GetReferencedHardwareTypes index
    /// as runs[0].
    /// </summary>
    [DataMember]
    private readonly ObservableCollection<ITestSpecificationExecutionRun> runs;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the test specification.
    /// </summary>
    [DataMember]
    public ITestSpecification TestSpecification { get; private set; }

    /// <inheritdoc />
    [DataMember]
    public TestExecutionState State
    {
        get => state;
        set => SetProperty(ref state, value);
    }

    /// <inheritdoc />
    public ObservableCollection<ITestSpecificationExecutionRun> TestSpecificationExecutionRuns => runs;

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
    /// Initializes a new instance of the <see cref="TestSpecificationExecution"/> class.
    /// </summary>
    /// <param name="testSpecification">The test specification.</param>
    /// <exception cref="System.ArgumentNullException">testSpecification</exception>
    public TestSpecificationExecution(ITestSpecification testSpecification)
    {
        TestSpecification = testSpecification ?? throw new System.ArgumentNullException(nameof(testSpecification));
        // Must come after the TestSpecification assignment, because the run's constructor
        // deep-copies this object's TestSpecification.
        runs = new ObservableCollection<ITestSpecificationExecutionRun>() { new TestSpecificationExecutionRun(this, $"First Run")};
        state = TestExecutionState.Pending;
    }

    /// <inheritdoc />
    public void Reset()
    {
        // Clears the flag that the WithoutDemand repetition query receives, so a fresh execution
        // does not start with it set.
        TestSpecification.StopRepeating = false;
        Progress = 0.0f;
        State = TestExecutionState.Pending;
        
        // The first run is reset in place rather than replaced, keeping its specification copy.
        // Every retry from index 1 onward is dropped: for example, "First Run", "Retry 1" and
        // "Retry 2" shrink to "First Run".
        runs[0].Reset();
        while (runs.Count > 1)
        {
            runs.RemoveAt(1);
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
            // A null IsEnabled means the specification has no setting of its own, so execution
            // continues. Only an explicit false skips, and the runs are left untouched.
            if (!TestSpecification.IsEnabled.Value)
            {
                State = TestExecutionState.Skipped;
                return;
            }
        }
        
        // Starts with the first run. Each granted retry replaces currentRun with the newly
        // appended run, so each pass executes only the latest run.
        var currentRun = this.runs[0];
        
        bool repeatAgain = true;
        int repeatCounter = 1;
        while (repeatAgain)
        {
            repeatAgain = false;
            Progress = 0.0f;
            // ConfigureAwait(true) resumes on the captured synchronization context, so the
            // Progress and State updates that follow happen on the caller's context.
            await currentRun.ExecuteAsync(context, testExecutionWriter, progressReporter, cancellationToken).ConfigureAwait(true);
            Progress = 100.0f;

            // A cancelled run does not break the loop; the repetition query below is still
            // consulted.
            if (currentRun.State == TestExecutionState.Cancelled) State = TestExecutionState.Cancelled;
            else if (currentRun.State == TestExecutionState.Failed)
            {
                State = TestExecutionState.Failed;
                //repeat only if not an error was occured. Otherwise the automation process would
                //run an infinite loop!
                break;
            }


            if (this.TestSpecification.Repeat)
            {
                // An unrecognised mode yields false and ends the loop. For NumberedRepetition the
                // counter starts at 1, so the first query after "First Run" passes 1.
                bool repeated = this.TestSpecification.RepeatMode switch
                {
                    RepeatMode.OnDemand => context.RepeatTestSpecificationOnDemand(
                        this.TestSpecification.DisplayName),
                    RepeatMode.WithoutDemand => context.RepeatTestSpecificationWithoutDemand(
                        this.TestSpecification.DisplayName, this.TestSpecification.StopRepeating),
                    RepeatMode.NumberedRepetition => context.RepeatTeastSpecificationNumbered(
                        this.TestSpecification.DisplayName, this.TestSpecification.SelectedRepetitions,
                        repeatCounter),
                    _ => false
                };

                if (repeated)
                {
                    repeatAgain = true;
                    // The retry number is taken before the increment: after the first run the
                    // counter is 1, which produces "Retry 1", and then it becomes 2. Each new run
                    // builds its own specification copy and fresh test case executions.
                    currentRun = new TestSpecificationExecutionRun(this, $"Retry {repeatCounter}");
                    testExecutionWriter.PostTestSpecificationRepeat(repeatCounter);
                    repeatCounter++;
                    runs.Add(currentRun);
                    // Raised in addition to the collection's own change events, for observers
                    // bound to the property itself.
                    InvokePropertyChanged(nameof(TestSpecificationExecutionRuns));
                }
            }
        }
        
        /* If all runs are skipped -> TestSpecificationExecution is skipped */
        if ( this.runs.All( testExecution => testExecution.State == TestExecutionState.Skipped ) )
        {
            State = TestExecutionState.Skipped;
        } 
        /* If all runs are skipped or successful -> TestSpecificationExecution is successful */
        else if (this.runs.All(testStepExecution =>
                     testStepExecution.State == TestExecutionState.Passed ||
                     testStepExecution.State == TestExecutionState.Skipped))
        {
            // If neither condition holds, State keeps whatever the loop set. For example, a
            // cancelled first run followed by a passed retry leaves the state Cancelled.
            State = TestExecutionState.Passed;
        }
    }
    
    /// <inheritdoc />
    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, System.Threading.CancellationToken cancellationToken)
    {
        System.ArgumentNullException.ThrowIfNull(decider, nameof(decider));
        System.ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
        cancellationToken.ThrowIfCancellationRequested();

        exporter.CreateKeyValue("ID", ID.ToString(), cancellationToken);
        // ActualResult is written as the display name of State, not from the ActualResult
        // property, which is empty.
        exporter.CreateKeyValue("ActualResult", State.GetDisplayName(), cancellationToken);

        TestSpecification.WriteToXml(decider, parameters, exporter, cancellationToken);

        // Runs are nested inside one collection element, each in its own element, and only the
        // runs the decider accepts are written.
        exporter.StartElement(StringLUT.Export_TestSpecificationExecutionRuns);
        foreach (var execution in TestSpecificationExecutionRuns.Where(decider.ShouldBeExported))
        {
            exporter.StartElement("TestSpecificationExecutionRun");
            execution.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }

        exporter.WriteEndElement();
    }

    /// <inheritdoc />
    public IEnumerable<IHardwareType> GetReferencedHardwareTypes()

    {
        /* Only first run has the actual test specification - therefore extract this information always from first run */
        return this.runs[0].GetReferencedHardwareTypes();
    }
    #endregion
}
