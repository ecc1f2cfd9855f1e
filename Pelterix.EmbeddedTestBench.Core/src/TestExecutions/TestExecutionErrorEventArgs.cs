using System;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Tells that a run was aborted because of a failed test.
/// </summary>
public sealed class TestExecutionErrorEventArgs : EventArgs
{
    public TestFailedException Exception { get; }

    public TestExecutionErrorEventArgs(TestFailedException exception)
    {
        Exception = exception ?? throw new ArgumentNullException(nameof(exception));
    }
}
