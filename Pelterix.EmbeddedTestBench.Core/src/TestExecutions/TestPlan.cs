using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using ITestCase = Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases.ITestCase;
using ITestCaseExecution = Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases.ITestCaseExecution;
using ITestSpecification = Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications.ITestSpecification;
using ITestSpecificationExecution = Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications.ITestSpecificationExecution;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// A <see cref="TestPlan"/> defines the order of test specification execution and
/// contains all test specifications of a test project.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestPlan : ModelBase, ITestPlan
{
    public event EventHandler<EventArgs> ResetTestPlan;

    [DataMember]
    private readonly List<ITestSpecificationExecution> executableElements;

    [DataMember]
    public Version Version { get; private set; }

    [DataMember(EmitDefaultValue = false)]
    public IExportSettings ExportSettings { get; set; }

    /// <summary>
    /// Gets the <see cref="ITestSpecificationExecution"/>s.
    /// </summary>
    public IReadOnlyList<ITestSpecificationExecution> ExecutableElements
    {
        // This returns a new read-only wrapper on every call. It reflects later changes to the
        // underlying list.
        get { return executableElements.AsReadOnly(); }
    }

    /// <summary>
    /// Determines whether a loop of the test case is currently executed.
    /// </summary>
    public bool TestCaseLoopActive
    {
        get
        {
            var testCase = GetCurrentTestCase();
            if (testCase == null)
            {
                return false;
            }

            // A loop counts as active only for the time-span repeat mode. Count-based repeats
            // report false.
            return testCase.Repeat && testCase.RepeatMode == Enums.Enums.RepeatMode.WithoutDemand;
        }
    }

    /// <summary>
    /// Determines whether a loop of the test specification is currently executed.
    /// </summary>
    public bool TestSpecificationLoopActive
    {
        get
        {
            var testSpecification = GetCurrentTestSpecification();
            if (testSpecification == null)
            {
                return false;
            }

            // The same rule as the test case check applies here, taken from the first
            // specification with zero progress.
            return testSpecification.Repeat && testSpecification.RepeatMode == Enums.Enums.RepeatMode.WithoutDemand;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TestPlan"/> class and defines the execution order.
    /// </summary>
    /// <param name="testExecutables">
    /// A list of all test specifications within a <see cref="TestPlan"/>.
    /// </param>
    public TestPlan(IEnumerable<ITestSpecificationExecution> testExecutables)
    {
        if (testExecutables == null)
        {
            throw new ArgumentNullException(nameof(testExecutables));
        }

        // The input is copied into a new list, so later changes to the caller's sequence do not
        // alter the plan.
        executableElements = new List<ITestSpecificationExecution>(testExecutables);
        // This Reset runs inside the constructor, before any handler can subscribe. Here it only
        // resets the elements.
        Reset();

        Version = VersionInfo.CurrentVersion;
    }

    /// <summary>
    /// Resets a <see cref="ITestPlan"/> to its initial state that allows it to be executed again.
    /// </summary>
    public void Reset()
    {
        foreach (var testExecutable in executableElements)
        {
            testExecutable.Reset();
        }

        // The event fires after every element has been reset, so handlers see the plan in its
        // initial state.
        ResetTestPlan?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Stops a test case loop: The next loop will not be started and the current test case will be finished.
    /// </summary>
    public void StopCurrentTestCaseLoop()
    {
        // The element treated as current is the first one whose Progress is exactly 0.0f. If every
        // specification has progress, nothing is stopped.
        var firstExecutableElement = executableElements.FirstOrDefault(x => x.Progress == 0.0f);
        if (firstExecutableElement == null)
        {
            return;
        }

        // Enumerable.Last throws InvalidOperationException when the specification has no execution
        // runs yet. Only the most recent run's test cases are searched.
        var firstTestCaseExecution = firstExecutableElement.TestSpecificationExecutionRuns.Last()
            .TestCases.FirstOrDefault(x => x.Progress == 0.0f);
        if (firstTestCaseExecution == null)
        {
            return;
        }

        var currentTestCase = firstTestCaseExecution.TestCase;
        if (currentTestCase.Repeat && currentTestCase.RepeatMode == Enums.Enums.RepeatMode.WithoutDemand)
        {
            // Only loops in RepeatInDefinedTimeSpan mode are flagged. Other repeat modes keep
            // running even when this is called.
            currentTestCase.StopRepeating = true;
        }
    }

    /// <summary>
    /// Stops a test specification loop: The next loop will not be started and the current test case will be finished.
    /// </summary>
    public void StopCurrentTestSpecificationLoop()
    {
        var firstExecutableElement = executableElements.FirstOrDefault(x => x.Progress == 0.0f);
        if (firstExecutableElement == null)
        {
            return;
        }

        var firstTestCaseExecution = firstExecutableElement.TestSpecificationExecutionRuns.Last()
            .TestCases.Where(x => x.Progress == 0.0f);
        // Every test case of the latest run that still has zero progress is flagged, whatever its
        // repeat mode. None of the remaining cases starts another loop after the specification
        // loop is stopped.
        foreach (var testCase in firstTestCaseExecution)
        {
            testCase.TestCase.StopRepeating = true;
        }

        var currentTestSpecification = firstExecutableElement.TestSpecification;
        if (currentTestSpecification.Repeat
            && currentTestSpecification.RepeatMode == Enums.Enums.RepeatMode.WithoutDemand)
        {
            // The specification flag is set only for time-span repeating. The test case flags
            // above are set in every case.
            currentTestSpecification.StopRepeating = true;
        }
    }

    /// <summary>
    /// Executes all <see cref="ITestSpecification"/>s with the given <see cref="ITestExecutionContext"/>.
    /// </summary>
    /// <param name="context">Context of the execution.</param>
    /// <param name="signalAwaiter">The <see cref="ISignalAwaiter"/> is used for pausing/throttling and stopping execution.</param>
    /// <param name="testExecutionWriter">Writer that is used for logging and calling events.</param>
    /// <param name="progressReporter">Reporter that gets notified about changes in the execution.</param>
    /// <param name="cancellationToken">Token that is used to cancel execution</param>
    public async Task ExecuteAsync(ITestExecutionContext context,
                                   ISignalAwaiter signalAwaiter,
                                   ITestExecutionWriter testExecutionWriter,
                                   ITestProgressReporter progressReporter,
                                   CancellationToken cancellationToken)
    {
        // Context is checked last, but all four arguments are validated before anything executes.
        ArgumentNullException.ThrowIfNull(signalAwaiter, nameof(signalAwaiter));
        ArgumentNullException.ThrowIfNull(testExecutionWriter, nameof(testExecutionWriter));
        ArgumentNullException.ThrowIfNull(progressReporter, nameof(progressReporter));
        ArgumentNullException.ThrowIfNull(context, nameof(context));

        // The count is read once. Both writer calls receive the zero-based index and this total,
        // for example 0 of 3 through 2 of 3.
        int numberOfExecutableElements = executableElements.Count;
        for (int currentTestSpecIndex = 0; currentTestSpecIndex < numberOfExecutableElements; currentTestSpecIndex++)
        {
            var currentTestExecutable = executableElements[currentTestSpecIndex];
            testExecutionWriter.WriteBeforeExecution(currentTestExecutable, currentTestSpecIndex, numberOfExecutableElements);

            // ConfigureAwait(true) resumes on the captured context. WriteAfterExecution and the
            // next iteration therefore run on the caller's context. Specifications run strictly
            // one after another.
            await currentTestExecutable.ExecuteAsync(context, testExecutionWriter, progressReporter, cancellationToken)
                .ConfigureAwait(true);

            testExecutionWriter.WriteAfterExecution(currentTestExecutable, currentTestSpecIndex, numberOfExecutableElements);
        }
    }

    /// <summary>
    /// Gets the referenced <see cref="IHardwareType"/>.
    /// </summary>
    /// <returns>The referenced <see cref="IHardwareType"/>.</returns>
    public IEnumerable<IHardwareType> GetReferencedHardwareTypes()
    {
        // The result is lazy and may contain duplicates when several specifications reference the
        // same hardware type.
        return executableElements.SelectMany(element => element.GetReferencedHardwareTypes());
    }

    /// <summary>
    /// Creates a <see cref="ITestPlan"/> from a <see cref="ITestProject"/> by creating a clean (deep) copy and only using enabled elements.
    /// </summary>
    /// <param name="testProject"><see cref="ITestProject"/> to create <see cref="ITestPlan"/> from.</param>
    /// <returns>The <see cref="ITestPlan"/> created from the <see cref="ITestProject"/>.</returns>
    public static TestPlan CreateFromTestProject(ITestProject testProject)
    {
        ArgumentNullException.ThrowIfNull(testProject, nameof(testProject));

        // Removals below work on the deep copy, so the caller's project keeps its disabled items.
        var testProjectCopy = testProject.CreateDeepCopy();

        // IsEnabled has three states. False removes the specification. True keeps it with all its
        // cases untouched. Null means inherit, so its children are filtered below. The matches are
        // collected into a list before removal, so the collection is not changed while it is being
        // enumerated.
        var disabledTestSpecifications = new List<ITestSpecification>(testProjectCopy.TestSpecifications
            .Where(testSpecification => testSpecification.IsEnabled.HasValue && !testSpecification.IsEnabled.Value));

        disabledTestSpecifications.ForEach(testSpecification => testProjectCopy.Remove(testSpecification));

        // Only inheriting (null) specifications have their cases filtered. An explicitly enabled
        // specification keeps its disabled cases and steps.
        var inheritingTestSpecifications = new List<ITestSpecification>(testProjectCopy.TestSpecifications
            .Where(testSpecification => !testSpecification.IsEnabled.HasValue));
        foreach (var testSpecification in inheritingTestSpecifications)
        {
            var disabledTestCases = new List<ITestCase>(testSpecification.TestCases
                .Where(testCase => testCase.IsEnabled.HasValue && !testCase.IsEnabled.Value));
            disabledTestCases.ForEach(testCase => testSpecification.RemoveTestCase(testCase));

            // Steps are filtered only inside cases whose IsEnabled is null. An explicitly enabled
            // case keeps its disabled steps.
            var inheritingTestCases = new List<ITestCase>(testSpecification.TestCases
                .Where(testCase => !testCase.IsEnabled.HasValue));
            foreach (var testCase in inheritingTestCases)
            {
                // ITestStep.IsEnabled is a plain bool, so there is no inherit state at the step
                // level.
                var disabledTestSteps = new List<Interfaces.Tests.Steps.ITestStep>(testCase.TestSteps
                    .Where(testStep => !testStep.IsEnabled));
                disabledTestSteps.ForEach(testStep => testCase.RemoveTestStep(testStep));
            }
        }

        // The order of TestSpecifications in the copy becomes the execution order of the plan.
        return new TestPlan(testProjectCopy.TestSpecifications.Select(
            testSpecification => new TestSpecificationExecution(testSpecification)));
    }

    /// <summary>
    /// Gets the <see cref="ITestSpecification"/> that is currently being executed or <c>null</c> if there is no test specification being executed.
    /// </summary>
    /// <returns>The <see cref="ITestSpecification"/> that is currently being executed or <c>null</c> there is no test specification being executed.</returns>
    private ITestSpecification GetCurrentTestSpecification()
    {
        return executableElements.FirstOrDefault(x => x.Progress == 0.0f)?.TestSpecification;
    }

    /// <summary>
    /// Gets the <see cref="ITestCase"/> that is currently being executed or <c>null</c> if there is no test case being executed.
    /// </summary>
    /// <returns>The <see cref="ITestCase"/> that is currently being executed or <c>null</c> there is no test case being executed.</returns>
    private ITestCase GetCurrentTestCase()
    {
        var firstExecutableElement = executableElements.FirstOrDefault(x => x.Progress == 0.0f);
        if (firstExecutableElement == null)
        {
            return null;
        }

        // Null is returned when the latest run has no test case with zero progress.
        return firstExecutableElement.TestSpecificationExecutionRuns.Last()
            .TestCases.FirstOrDefault(x => x.Progress == 0.0f)?.TestCase;
    }

    /// <summary>
    /// Writes the <see cref="TestPlan"/> into a given <see cref="IExporter"/>.
    /// </summary>
    /// <param name="decider">Decides if an element is to be exported.</param>
    /// <param name="parameters">The parameters put as attributes into the xml.</param>
    /// <param name="exporter">The target <see cref="IExporter"/>.</param>
    /// <param name="cancellationToken">Token to cancel export.</param>
    public void WriteToXml(IExportElementDecider decider,
                           ICollection<KeyValuePair<string, string>> parameters,
                           IExporter exporter,
                           CancellationToken cancellationToken)
    {
        // Version is also checked because it may be missing after deserialization. The exception
        // names "Version".
        ArgumentNullException.ThrowIfNull(Version, nameof(Version));
        ArgumentNullException.ThrowIfNull(decider, nameof(decider));
        ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));
        // Cancellation is checked once before any element is started. After that, the token is
        // only passed on to the exporter and the items.
        cancellationToken.ThrowIfCancellationRequested();

        exporter.StartElement("TestPlan");
        exporter.CreateKeyValue("Version", Version.ToString(), cancellationToken);
        exporter.StartElement(StringLUT.Export_TestSpecificationExecutions);
        // Only elements accepted by the decider are written. Parameters are passed through without
        // a null check.
        foreach (var item in ExecutableElements.Where(decider.ShouldBeExported))
        {
            exporter.StartElement("TestSpecificationExecution");
            item.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }

        // These close the executions element and then the TestPlan element, in reverse order of
        // opening.
        exporter.WriteEndElement();
        exporter.WriteEndElement();
    }
}
