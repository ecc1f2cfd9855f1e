/*
 * Progress sink for two kinds of updates: overall progress and the test step currently executed.
 * Receivers can subscribe through the matching event, or through callbacks that are added and
 * removed per kind, with removal returning a bool.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestProgressReporter : IProgress<ITestExecutionProgress>, IProgress<ITestStepExecution>
{
    event EventHandler<ITestExecutionProgress>? ProgressChanged;
    event EventHandler<ITestStepExecution>? ExecutedTestStepChanged;
    void AddCallback(Action<ITestExecutionProgress> callback);
    void AddCallback(Action<ITestStepExecution> callback);
    bool RemoveCallback(Action<ITestExecutionProgress> callback);
    bool RemoveCallback(Action<ITestStepExecution> callback);
}
