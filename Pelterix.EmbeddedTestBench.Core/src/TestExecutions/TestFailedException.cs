using System;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Thrown when a failed step with <see cref="Interfaces.Tests.Steps.ITestStep.IsAbortOnFailure"/> ends the run.
/// </summary>
public sealed class TestFailedException : Exception
{
    public TestFailedException()
    {
    }

    public TestFailedException(string message) : base(message)
    {
    }

    public TestFailedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
