/*
 * Presents an ordered set of test step type UI providers as one provider, with null entries
 * dropped when it is built. Lookups by GUID go to the first provider whose cache holds the key,
 * and lookups by type go to the first provider that has the type. CachedValues concatenates every
 * provider's values, so a key held by two providers appears twice there but resolves only through
 * the earlier one. The explicit non-generic cache members forward to the typed ones.
 */
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.Composed;

/// <summary>
/// Combines test step type UI providers: the first provider, in constructor order, that knows a key
/// or type answers.
/// </summary>
internal sealed class ComposedTestStepTypeUiProvider : ITestStepTypeUiProvider
{
    private readonly List<ITestStepTypeUiProvider> savedTestStepTypeUiProviders;

    /// <summary>
    /// SelectMany is deferred, so each enumeration reflects what the providers hold at that moment
    /// rather than at construction.
    /// </summary>
    public IEnumerable<ITestStepTypeUiMetadata> CachedValues =>
        savedTestStepTypeUiProviders.SelectMany(provider => provider.CachedValues);

    IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

    public ComposedTestStepTypeUiProvider(IEnumerable<ITestStepTypeUiProvider> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection));
        }

        savedTestStepTypeUiProviders = new List<ITestStepTypeUiProvider>(collection.Where(provider => provider != null));
    }

    public bool HasType(Type value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        return savedTestStepTypeUiProviders.Any(p => p.HasType(value));
    }

    public bool ExistsInCache(Guid key) => savedTestStepTypeUiProviders.Any(provider => provider.ExistsInCache(key));

    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        // Chooses the provider by ExistsInCache, then lets only that provider resolve; if it still
        // fails, the result is false and later providers are never tried.
        ITestStepTypeUiProvider? provider = savedTestStepTypeUiProviders.FirstOrDefault(provider => provider.ExistsInCache(key));
        if (provider == null)
        {
            resolvedType = null;
            return false;
        }
        return provider.TryResolveType(key, out resolvedType);
    }

    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        if (type == null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        // Only the first provider that has the type is asked for its key; Guid.Empty with false
        // comes back when none has it.
        ITestStepTypeUiProvider? provider = savedTestStepTypeUiProviders.FirstOrDefault(provider => provider.HasType(type));
        if (provider == null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }
        return provider.TryResolveKey(type, out resolvedKey);
    }

    /// <summary>
    /// Same first-match rule as TryResolveType, but a missing key throws KeyNotFoundException
    /// instead of returning false.
    /// </summary>
    public ITestStepTypeUiMetadata GetFromCache(Guid key) =>
        savedTestStepTypeUiProviders.FirstOrDefault(provider => provider.ExistsInCache(key)) is not { } provider
        ? throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound)
        : provider.GetFromCache(key);

    ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key) => GetFromCache(key);

    /// <summary>
    /// Always throws NotSupportedException, as the composed model provider does.
    /// </summary>
    public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver) => throw new NotSupportedException();

    /// <summary>
    /// Always throws NotSupportedException, as the composed model provider does.
    /// </summary>
    public IPlugin SourcePlugin(IPluginResolver pluginResolver) => throw new NotSupportedException();
}
