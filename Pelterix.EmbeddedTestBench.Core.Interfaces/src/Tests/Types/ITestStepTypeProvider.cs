using System;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

/// <summary>
/// Provides the test step types of one source, keyed by their ID.
/// </summary>
public interface ITestStepTypeProvider : IEnumerableCache<Guid, ITestStepTypeMetadata>, IKeyTypeResolver<Guid>
{
    /// <summary>
    /// The plugin the step types come from.
    /// </summary>
    IPlugin SourcePlugin(IPluginResolver pluginResolver);
}
