using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using System;
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Simple progress reporter that provides multiple callbacks for
/// multiple event listeners.
/// </summary>
public sealed class CurrentThreadProgressReporter : ITestProgressReporter
{
    private readonly List<Action<ITestExecutionProgress>> testExecutionProgressCallbacks;
    private readonly List<Action<ITestStepExecution>> testStepExecutionCallbacks;

    /// <summary>
    /// Initializes a new instance of <see cref="CurrentThreadProgressReporter"/>.
    /// </summary>
    public CurrentThreadProgressReporter()
    {
        testExecutionProgressCallbacks = new List<Action<ITestExecutionProgress>>();
        testStepExecutionCallbacks = new List<Action<ITestStepExecution>>();
    }

    /// <inheritdoc />
    public event EventHandler<ITestExecutionProgress>? ProgressChanged;

    /// <inheritdoc />
    public event EventHandler<ITestStepExecution>? ExecutedTestStepChanged;

    /// <inheritdoc />
    public void Report(ITestExecutionProgress value)
    {
        // Callbacks run synchronously on the calling thread, in registration order, before the
        // event. An exception stops the rest. Adding or removing a callback from inside one
        // throws, since List.ForEach rejects changes to the list during the loop.
        testExecutionProgressCallbacks.ForEach(action => action.Invoke(value));
        ProgressChanged?.Invoke(this, value);
    }

    /// <inheritdoc />
    public void Report(ITestStepExecution value)
    {
        testStepExecutionCallbacks.ForEach(action => action.Invoke(value));
        ExecutedTestStepChanged?.Invoke(this, value);
    }

    /// <inheritdoc />
    public void AddCallback(Action<ITestExecutionProgress> callback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        // Duplicates are allowed and are invoked once per registration. RemoveCallback drops only
        // the first match, by delegate equality.
        testExecutionProgressCallbacks.Add(callback);
    }

    /// <inheritdoc />
    public void AddCallback(Action<ITestStepExecution> callback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        testStepExecutionCallbacks.Add(callback);
    }

    /// <inheritdoc />
    public bool RemoveCallback(Action<ITestExecutionProgress> callback) => testExecutionProgressCallbacks.Remove(callback);

    /// <inheritdoc />
    public bool RemoveCallback(Action<ITestStepExecution> callback) => testStepExecutionCallbacks.Remove(callback);
}
