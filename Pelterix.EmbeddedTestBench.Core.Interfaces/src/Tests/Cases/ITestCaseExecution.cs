/*
 * Executable wrapper of a test case that keeps an observable list of its execution runs.
 */
using System.Collections.ObjectModel;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;

public interface ITestCaseExecution : ITestExecutable
{
    ITestCase TestCase { get; }
    ObservableCollection<ITestCaseExecutionRun> TestCaseExecutionRuns { get; }

}
