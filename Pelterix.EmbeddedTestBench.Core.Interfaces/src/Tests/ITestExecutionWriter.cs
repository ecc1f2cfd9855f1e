/*
 * Receives calls around execution at each level: the whole plan, a generic executable, a
 * specification execution, a case execution and a step execution. Each level has a before call and
 * an after call. Apart from the plan, both calls carry the element's index and the total count at
 * that level, and the plan's after call adds the elapsed time. Two further calls follow a repeated
 * specification or a repeated case and receive a position.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestExecutionWriter
{
    void WriteBeforeExecution(ITestPlan testPlan);
    void WriteBeforeExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables);
    void WriteBeforeExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications);
    void WriteBeforeExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases);
    void WriteBeforeExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps);
    void WriteAfterExecution(ITestPlan testPlan, TimeSpan executionTime);
    void WriteAfterExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables);
    void WriteAfterExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications);
    void WriteAfterExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases);
    void WriteAfterExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps);
    void PostTestSpecificationRepeat(int pos);
    void PostTestCaseRepeat(int pos);
}
