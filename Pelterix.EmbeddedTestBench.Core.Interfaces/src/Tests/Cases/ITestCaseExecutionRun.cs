namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;

/// <summary>
/// One run (first run or a repeat) of a test case execution.
/// </summary>
public interface ITestCaseExecutionRun : ITestExecutableWithDisplayName
{
    ITestCaseExecution TestCaseExecution { get; }
}
