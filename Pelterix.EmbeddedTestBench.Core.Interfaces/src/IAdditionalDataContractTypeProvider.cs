/*
 * Guid-keyed cache of extra Type objects for data-contract serialization, with mapping in both
 * directions between Types and Guids.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface IAdditionalDataContractTypeProvider : ICache<Guid, Type>
{
    bool CanMap(Type type);

    bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType);

    Guid MapToGuid(Type type);

    IPlugin SourcePlugin(IPluginResolver pluginResolver);
}
