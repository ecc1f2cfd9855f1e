/*
 * A test executable that also carries a read-only display name.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestExecutableWithDisplayName : ITestExecutable, IModelBase
{
    string DisplayName { get; }
}
