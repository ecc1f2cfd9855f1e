/*
 * Guid-keyed cache of hardware-type metadata that also resolves types, supplies a default entry
 * and names its source plugin.
 */
using System;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;

public interface IHardwareTypeProvider : IEnumerableCache<Guid, IHardwareTypeMetadata>, IKeyTypeResolver<Guid>
{
    IHardwareTypeMetadata DefaultHardwareTypeMetadata();
    IPlugin SourcePlugin(IPluginResolver pluginResolver);
}
