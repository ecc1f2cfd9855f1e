namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

/// <summary>
/// One execution of a test step.
/// </summary>
public interface ITestStepExecution : ITestExecutableWithDisplayName
{
    ITestStep TestStep { get; }
}
