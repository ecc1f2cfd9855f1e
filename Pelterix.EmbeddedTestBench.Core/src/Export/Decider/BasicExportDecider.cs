/*
 * Decides whether a test object is exported by checking whether an object with the same ID was
 * among those handed to the constructor. The constructor copies eight caller sequences into
 * private read-only lists: specifications, cases and steps, plus their executions and runs. It
 * also stores the export type and the hardware and key flags. Each typed ShouldBeExported overload
 * scans its matching list for an equal ID, and the ITestExecutable overload dispatches on runtime
 * type to one of those overloads.
 */
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Export.Decider;

internal sealed class BasicExportDecider : IExportElementDecider
{
    /// <summary>
    /// Snapshots taken in the constructor, which always replaces the null! initializers, so these
    /// are never null after construction. Matching against them is by ID only, so a different
    /// instance with the same ID still counts as selected.
    /// </summary>
    private readonly IReadOnlyCollection<ITestSpecification> testSpecificationsToExport = null!;
    private readonly IReadOnlyCollection<ITestSpecificationExecution> testSpecificationExecutionsToExport = null!;
    private readonly IReadOnlyCollection<ITestSpecificationExecutionRun> testSpecificationExecutionRunsToExport = null!;

    private readonly IReadOnlyCollection<ITestCase> testCasesToExport = null!;
    private readonly IReadOnlyCollection<ITestCaseExecution> testCaseExecutionsToExport = null!;
    private readonly IReadOnlyCollection<ITestCaseExecutionRun> testCaseExecutionRunsToExport = null!;

    private readonly IReadOnlyCollection<ITestStep> testStepsToExport = null!;
    private readonly IReadOnlyCollection<ITestStepExecution> testStepExecutionsToExport = null!;

    /// <summary>
    /// Set once in the constructor and exposed through the decider interface.
    /// </summary>
    public Core.Enums.Enums.ExportType CurrentExportType { get; private set; }
    public bool ExportHardware { get; private set; }
    public bool ExportKeys { get; private set; }

    public BasicExportDecider(
        IEnumerable<ITestSpecification> testSpecificationCollection,
        IEnumerable<ITestSpecificationExecution> testSpecificationExecutionCollection,
        IEnumerable<ITestSpecificationExecutionRun> testSpecificationExecutionRunCollection,

        IEnumerable<ITestCase> testCaseCollection,
        IEnumerable<ITestCaseExecution> testCaseExecutionCollection,
        IEnumerable<ITestCaseExecutionRun> testCaseExecutionRunCollection,

        IEnumerable<ITestStep> testStepCollection,
        IEnumerable<ITestStepExecution> testStepExecutionCollection,

        Core.Enums.Enums.ExportType currentExportType,
        bool exportHardware,
        bool exportKeys)
    {
        // Null sequences are rejected before any copying is done. An empty sequence is accepted
        // and makes every query of that kind return false.
        ArgumentNullException.ThrowIfNull(testSpecificationCollection);
        ArgumentNullException.ThrowIfNull(testSpecificationExecutionCollection);
        ArgumentNullException.ThrowIfNull(testSpecificationExecutionRunCollection);

        ArgumentNullException.ThrowIfNull(testCaseCollection);
        ArgumentNullException.ThrowIfNull(testCaseExecutionCollection);
        ArgumentNullException.ThrowIfNull(testCaseExecutionRunCollection);

        ArgumentNullException.ThrowIfNull(testStepCollection);
        ArgumentNullException.ThrowIfNull(testStepExecutionCollection);


        // Each sequence is enumerated once here and copied into a new list, so later changes to
        // the caller's collections cannot change what is selected. A lazy query is also not re-run
        // on each decision.
        var testSpecificationList = new List<ITestSpecification>(testSpecificationCollection);
        var testSpecificationExecutionList = new List<ITestSpecificationExecution>(testSpecificationExecutionCollection);
        var testSpecificationExecutionRunList = new List<ITestSpecificationExecutionRun>(testSpecificationExecutionRunCollection);

        var testCaseCollectionList = new List<ITestCase>(testCaseCollection);
        var testCaseExecutionList = new List<ITestCaseExecution>(testCaseExecutionCollection);
        var testCaseExecutionRunList = new List<ITestCaseExecutionRun>(testCaseExecutionRunCollection);

        var testStepCollectionList = new List<ITestStep>(testStepCollection);
        var testStepExecutionCollectionList = new List<ITestStepExecution>(testStepExecutionCollection);

        CurrentExportType = currentExportType;
        ExportHardware = exportHardware;
        ExportKeys = exportKeys;

        // AsReadOnly wraps the local lists, and no other reference to them is kept, so the
        // selection is fixed for the life of the decider.
        testSpecificationsToExport = testSpecificationList.AsReadOnly();
        testSpecificationExecutionsToExport = testSpecificationExecutionList.AsReadOnly();
        testSpecificationExecutionRunsToExport = testSpecificationExecutionRunList.AsReadOnly();

        testCasesToExport = testCaseCollectionList.AsReadOnly();
        testCaseExecutionsToExport = testCaseExecutionList.AsReadOnly();
        testCaseExecutionRunsToExport = testCaseExecutionRunList.AsReadOnly();

        testStepsToExport = testStepCollectionList.AsReadOnly();
        testStepExecutionsToExport = testStepExecutionCollectionList.AsReadOnly();
    }

    public bool ShouldBeExported(ITestExecutable testExecutable)
    {
        // The first matching arm wins, so an object implementing several of these interfaces is
        // judged by the earliest one listed. No arm handles ITestSpecification, ITestCase or
        // ITestStep, so such an object reaches the default arm. A null argument matches no type
        // pattern and throws NotImplementedException rather than ArgumentNullException.
        var result = testExecutable switch
        {
            ITestSpecificationExecution testSpecificationExecution => ShouldBeExported(testSpecificationExecution),
            ITestSpecificationExecutionRun testSpecificationExecutionRun => ShouldBeExported(testSpecificationExecutionRun),

            ITestCaseExecution testCaseExecution => ShouldBeExported(testCaseExecution),
            ITestCaseExecutionRun testCaseExecutionRun => ShouldBeExported(testCaseExecutionRun),

            ITestStepExecution testStepExecution => ShouldBeExported(testStepExecution),

            _ => throw new NotImplementedException()
        };

        return result;
    }

    public bool ShouldBeExported(ITestSpecification testSpecification)
    {
        ArgumentNullException.ThrowIfNull(testSpecification);

        // Linear scan comparing IDs with ==. For example, if the selection holds specifications
        // with IDs 3 and 7, a specification with ID 7 returns true and one with ID 5 returns
        // false. The cost grows with the selection size on every call.
        return testSpecificationsToExport.Any(testSpecificationToExport => testSpecificationToExport.ID == testSpecification.ID);
    }

    public bool ShouldBeExported(ITestSpecificationExecution testSpecificationExecution)
    {
        ArgumentNullException.ThrowIfNull(testSpecificationExecution);

        return testSpecificationExecutionsToExport.Any(testSpecificationExecutionToExport => testSpecificationExecutionToExport.ID == testSpecificationExecution.ID);
    }

    public bool ShouldBeExported(ITestSpecificationExecutionRun testSpecificationExecutionRun)
    {
        ArgumentNullException.ThrowIfNull(testSpecificationExecutionRun);

        return testSpecificationExecutionRunsToExport.Any(testSpecificationExecutionRunToExport => testSpecificationExecutionRunToExport.ID == testSpecificationExecutionRun.ID);
    }

    public bool ShouldBeExported(ITestCase testCase)
    {
        ArgumentNullException.ThrowIfNull(testCase);

        return testCasesToExport.Any(testCaseToExport => testCaseToExport.ID == testCase.ID);
    }

    public bool ShouldBeExported(ITestCaseExecution testCaseExecution)
    {
        ArgumentNullException.ThrowIfNull(testCaseExecution);

        return testCaseExecutionsToExport.Any(testCaseExecutionToExport => testCaseExecutionToExport.ID == testCaseExecution.ID);
    }

    /// <summary>
    /// A case run is checked only against the run selection, so whether its execution or case was
    /// selected does not matter here.
    /// </summary>
    public bool ShouldBeExported(ITestCaseExecutionRun testCaseExecutionRun)
    {
        ArgumentNullException.ThrowIfNull(testCaseExecutionRun);

        return testCaseExecutionRunsToExport.Any(testCaseExecutionRunToExport => testCaseExecutionRunToExport.ID == testCaseExecutionRun.ID);
    }

    public bool ShouldBeExported(ITestStep testStep)
    {
        ArgumentNullException.ThrowIfNull(testStep);

        return testStepsToExport.Any(testStepToExport => testStepToExport.ID == testStep.ID);
    }

    public bool ShouldBeExported(ITestStepExecution testStepExecution)
    {
        ArgumentNullException.ThrowIfNull(testStepExecution);

        // Step executions are matched against their own selection. The step list is consulted only
        // by the ITestStep overload, so selecting a step does not by itself select its executions.
        return testStepExecutionsToExport.Any(testStepExecutionToExport => testStepExecutionToExport.ID == testStepExecution.ID);
    }
}
