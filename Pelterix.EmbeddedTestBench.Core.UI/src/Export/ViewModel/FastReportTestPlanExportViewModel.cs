/*
 * Builds the export tree of a test plan from its executions and keeps the export settings on the
 * plan. Specification executions hold their runs, the runs hold case executions, the case
 * executions hold their runs, and the case runs hold step executions, which gives five levels.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

/// <summary>
/// The export of a test plan with its results; the tree holds the specification runs, test case
/// runs and step executions.
/// </summary>
internal sealed class FastReportTestPlanExportViewModel : FastReportExportViewModelBase
{
    private readonly ITestPlan testPlan;

    public FastReportTestPlanExportViewModel(ITestPlan testPlan, string defaultFilePath, string exportTitle)
        : base(testPlan, defaultFilePath, exportTitle, CreateElements(testPlan))
    {
        // StoredSettings needs the plan as ITestPlan, while the base keeps it only as
        // IXmlExportable.
        this.testPlan = testPlan;
    }

    protected override IExportSettings StoredSettings
    {
        get => testPlan.ExportSettings;
        set => testPlan.ExportSettings = value;
    }

    private static IEnumerable<CheckableElementBase> CreateElements(ITestPlan testPlan)
    {
        // CreateElements is an argument of base(...) and runs before the base constructor's own
        // checks, so a null plan throws here.
        ArgumentNullException.ThrowIfNull(testPlan);

        // The nested Select calls are lazy and are enumerated when each node copies its children.
        // A case run of another class than TestCaseExecutionRun becomes a leaf, because the cast
        // gives null and the empty array is used instead.
        return testPlan.ExecutableElements.Select(specificationExecution =>
            new CheckableElement<ITestSpecificationExecution>(specificationExecution,
                specificationExecution.TestSpecificationExecutionRuns.Select(specificationRun =>
                    new CheckableElement<ITestSpecificationExecutionRun>(specificationRun,
                        specificationRun.TestCases.Select(caseExecution =>
                            new CheckableElement<ITestCaseExecution>(caseExecution,
                                caseExecution.TestCaseExecutionRuns.Select(caseRun =>
                                    new CheckableElement<ITestCaseExecutionRun>(caseRun,
                                        (caseRun as TestCaseExecutionRun)?.TestSteps.Select(stepExecution =>
                                            (CheckableElementBase)new CheckableElement<ITestStepExecution>(stepExecution))
                                        ?? Array.Empty<CheckableElementBase>()))))))));
    }
}
