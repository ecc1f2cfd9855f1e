using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;

/// <summary>
/// One run of a test specification execution, with an execution per test case.
/// </summary>
public interface ITestSpecificationExecutionRun : ITestExecutableWithDisplayName
{
    ITestSpecificationExecution TestSpecificationExecution { get; }

    IReadOnlyList<ITestCaseExecution> TestCases { get; }
}
