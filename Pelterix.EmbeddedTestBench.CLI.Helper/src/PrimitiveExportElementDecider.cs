/*
 * Export decider that includes everything: the export type is fixed to TestPlan, hardware and keys
 * are flagged for export, and every ShouldBeExported overload returns true whatever its argument.
 * The setters are private and no member calls them after the constructor, so these values stay as
 * set there for the object's lifetime.
 */
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Enums = Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

internal sealed class PrimitiveExportElementDecider : IExportElementDecider
{
    public Enums.ExportType CurrentExportType { get; private set; }

    public bool ExportHardware { get; private set; }

    public bool ExportKeys { get; private set; }

    public PrimitiveExportElementDecider()
    {
        CurrentExportType = Enums.ExportType.TestPlan;
        ExportHardware = true;
        ExportKeys = true;
    }

    /// <summary>
    /// Both static helpers return true, matching ExportHardware and ExportKeys as set in the
    /// constructor.
    /// </summary>
    public static bool ShouldHardwareBeExported() => true;

    public static bool ShouldKeysBeExported() => true;

    public bool ShouldBeExported(ITestExecutable testExecutable) => true;

    public bool ShouldBeExported(ITestSpecification testSpecification) => true;

    public bool ShouldBeExported(ITestSpecificationExecution testSpecificationExecution) => true;

    public bool ShouldBeExported(ITestSpecificationExecutionRun testSpecificationExecutionRun) => true;

    public bool ShouldBeExported(ITestCase testCase) => true;

    public bool ShouldBeExported(ITestCaseExecution testCaseExecution) => true;

    public bool ShouldBeExported(ITestStep testStep) => true;

    public bool ShouldBeExported(ITestStepExecution testStepExecution) => true;
}
