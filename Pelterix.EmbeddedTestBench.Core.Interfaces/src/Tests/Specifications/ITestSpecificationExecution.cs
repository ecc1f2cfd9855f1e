using System.Collections.ObjectModel;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;

/// <summary>
/// The execution of a test specification, with one run per repeat.
/// </summary>
public interface ITestSpecificationExecution : ITestExecutable
{
    ITestSpecification TestSpecification { get; }

    ObservableCollection<ITestSpecificationExecutionRun> TestSpecificationExecutionRuns { get; }
}
