using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;

/// <summary>
/// A test step type provider whose metadata also creates the controls and windows of the UI.
/// </summary>
public interface ITestStepTypeUiProvider : ITestStepTypeProvider
{
    new IEnumerable<ITestStepTypeUiMetadata> CachedValues { get; }

    new ITestStepTypeUiMetadata GetFromCache(Guid key);

    IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver);
}
