/*
 * Filters which parts of a test model are written during export. An exporter calls the
 * ShouldBeExported overload that matches each element kind, from executables and specifications
 * down to cases, steps and their executions and runs. It can also read the current export type and
 * two flags that say whether hardware and keys are included.
 */
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface IExportElementDecider
{
    ExportType CurrentExportType { get; }
    bool ExportHardware { get; }
    bool ExportKeys { get; }

    bool ShouldBeExported(ITestExecutable testExecutable);
    bool ShouldBeExported(ITestSpecification testSpecification);
    bool ShouldBeExported(ITestSpecificationExecution testSpecificationExecution);
    bool ShouldBeExported(ITestSpecificationExecutionRun testSpecificationExecutionRun);
    bool ShouldBeExported(ITestCase testCase);
    bool ShouldBeExported(ITestCaseExecution testCaseExecution);
    bool ShouldBeExported(ITestStep testStep);
    bool ShouldBeExported(ITestStepExecution testStepExecution);

}
