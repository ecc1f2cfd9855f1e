/*
 * Builds the export tree of a test project and keeps the export settings on the project.
 * Specifications hold their test cases and the cases hold their steps, and the hardware items
 * follow as top-level leaves.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

/// <summary>
/// The export of a test project; the tree holds its specifications, test cases and steps, then its
/// hardware.
/// </summary>
internal sealed class FastReportTestProjectExportViewModel : FastReportExportViewModelBase
{
    private readonly ITestProject testProject;

    public FastReportTestProjectExportViewModel(ITestProject testProject, string defaultFilePath, string exportTitle)
        : base(testProject, defaultFilePath, exportTitle, CreateElements(testProject))
    {
        this.testProject = testProject;
    }

    protected override IExportSettings StoredSettings
    {
        get => testProject.ExportSettings;
        set => testProject.ExportSettings = value;
    }

    private static IEnumerable<CheckableElementBase> CreateElements(ITestProject testProject)
    {
        // This runs before the base constructor checks its arguments, so a null project throws
        // here.
        ArgumentNullException.ThrowIfNull(testProject);

        // The cast gives Concat one element type for specification and hardware nodes. Hardware
        // nodes count toward NoElementsSelectedForExport, but they match none of the types the
        // base passes to the decider.
        return testProject.TestSpecifications.Select(specification =>
                (CheckableElementBase)new CheckableElement<ITestSpecification>(specification,
                    specification.TestCases.Select(testCase =>
                        new CheckableElement<ITestCase>(testCase,
                            testCase.TestSteps.Select(step => new CheckableElement<ITestStep>(step))))))
            .Concat(testProject.Hardwares.Select(hardware => new CheckableElement<IHardware>(hardware)));
    }
}
