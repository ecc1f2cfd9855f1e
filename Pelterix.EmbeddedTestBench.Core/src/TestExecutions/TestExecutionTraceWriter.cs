using System;
using System.Diagnostics;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Logs a run to <see cref="Trace"/>: one line before and one after each element.
/// </summary>
public sealed class TestExecutionTraceWriter : ITestExecutionWriter
{
    /// <summary>
    /// The index is zero-based and printed one-based. Index 0 with count 3 gives Test step 1/3
    /// followed by the quoted name.
    /// </summary>
    private static void Write(string kind, string name, int index, int count, string text)
        => Trace.TraceInformation($"{kind} {index + 1}/{count} \"{name}\": {text}");

    /// <summary>
    /// The plan lines carry no index. The end line adds the elapsed time.
    /// </summary>
    public void WriteBeforeExecution(ITestPlan testPlan) => Trace.TraceInformation("Test plan started.");

    /// <summary>
    /// Generic elements are logged by ID rather than by name.
    /// </summary>
    public void WriteBeforeExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables)
        => Write("Element", testExecutable.ID.ToString(), testExecutableIndex, numberOfTestExecutables, "started");

    public void WriteBeforeExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications)
        => Write("Test specification", testSpecificationExecution.TestSpecification.DisplayName, testSpecificationIndex, numberOfTestSpecifications, "started");

    public void WriteBeforeExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases)
        => Write("Test case", testCaseExecution.TestCase.DisplayName, testCaseIndex, numberOfTestCases, "started");

    public void WriteBeforeExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps)
        => Write("Test step", testStepExecution.DisplayName, testStepIndex, numberOfTestSteps, "started");

    public void WriteAfterExecution(ITestPlan testPlan, TimeSpan executionTime)
        => Trace.TraceInformation($"Test plan finished after {executionTime}.");

    public void WriteAfterExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables)
        => Write("Element", testExecutable.ID.ToString(), testExecutableIndex, numberOfTestExecutables, testExecutable.State.GetDisplayName());

    public void WriteAfterExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications)
        => Write("Test specification", testSpecificationExecution.TestSpecification.DisplayName, testSpecificationIndex, numberOfTestSpecifications, testSpecificationExecution.State.GetDisplayName());

    public void WriteAfterExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases)
        => Write("Test case", testCaseExecution.TestCase.DisplayName, testCaseIndex, numberOfTestCases, testCaseExecution.State.GetDisplayName());

    /// <summary>
    /// The step after-line appends ActualResult to the state after one space. An empty result
    /// leaves a trailing space.
    /// </summary>
    public void WriteAfterExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps)
        => Write("Test step", testStepExecution.DisplayName, testStepIndex, numberOfTestSteps,
            $"{testStepExecution.State.GetDisplayName()} {testStepExecution.ActualResult}");

    public void PostTestSpecificationRepeat(int pos) => Trace.TraceInformation($"Test specification repeat {pos}.");

    /// <summary>
    /// pos is logged as received. TestCaseExecution passes 1 for the first retry.
    /// </summary>
    public void PostTestCaseRepeat(int pos) => Trace.TraceInformation($"Test case repeat {pos}.");
}
