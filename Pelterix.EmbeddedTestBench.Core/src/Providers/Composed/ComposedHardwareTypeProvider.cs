using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Core.Providers.Composed;

#nullable enable

/// <summary>
/// Combines several hardware type providers into one lookup. Providers are asked in the order
/// given, and the first one that knows a key or type answers.
/// </summary>
internal sealed class ComposedHardwareTypeProvider : IHardwareTypeProvider
{
	private readonly List<IHardwareTypeProvider> savedHardwareTypeProviders;

	/// <summary>
	/// Evaluated again on every enumeration, and entries that appear in more than one provider are
	/// all kept.
	/// </summary>
	public IEnumerable<IHardwareTypeMetadata> CachedValues =>
		savedHardwareTypeProviders.SelectMany(hardwareTypeProvider => hardwareTypeProvider.CachedValues);

	public ComposedHardwareTypeProvider(IEnumerable<IHardwareTypeProvider> collection)
	{
		if (collection == null)
		{
			throw new ArgumentNullException(nameof(collection));
		}

		// Null providers are dropped here, so the lookups need no null checks. The list is copied
		// once, and an empty collection gives a provider that finds nothing.
		savedHardwareTypeProviders = new List<IHardwareTypeProvider>(collection.Where(provider => provider != null));
	}

	public bool HasType(Type value)
	{
		if (value == null)
		{
			throw new ArgumentNullException(nameof(value));
		}

		return savedHardwareTypeProviders.Any(provider => provider.HasType(value));
	}

	/// <inheritdoc/>
	public bool ExistsInCache(Guid key) => savedHardwareTypeProviders.Any(provider => provider.ExistsInCache(key));

	public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
	{
		// Only the first provider holding the key is asked. If it then fails to resolve the key,
		// later providers are not tried.
		IHardwareTypeProvider? provider = savedHardwareTypeProviders.FirstOrDefault(provider => provider.ExistsInCache(key));
		if (provider == null)
		{
			resolvedType = null;
			return false;
		}
		return provider.TryResolveType(key, out resolvedType);
	}

	public bool TryResolveKey(Type type, out Guid resolvedKey)
	{
		// The first provider whose HasType is true answers. An unknown type gives false and
		// Guid.Empty.
		IHardwareTypeProvider? provider = savedHardwareTypeProviders.FirstOrDefault(provider => provider.HasType(type));
		if (provider == null)
		{
			resolvedKey = Guid.Empty;
			return false;
		}
		return provider.TryResolveKey(type, out resolvedKey);
	}

	/// <inheritdoc/>
	public IHardwareTypeMetadata GetFromCache(Guid key) =>
		savedHardwareTypeProviders.FirstOrDefault(provider => provider.ExistsInCache(key)) is not { } matchingProvider
		? throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound)
		: matchingProvider.GetFromCache(key);

	/// <inheritdoc/>
	/// <remarks>
	/// NOTE: Deliberetely not supported (only one of the savedHardwareTypeProviders will be loaded during runtime).
	/// </remarks>
	public IPlugin SourcePlugin(IPluginResolver pluginResolver) => throw new NotSupportedException();

	/// <inheritdoc/>
	public IHardwareTypeMetadata DefaultHardwareTypeMetadata() => GetFromCache(Guid.Parse("{96CD3E35-B55A-41B8-9824-9867F75A1A23}"));
}
