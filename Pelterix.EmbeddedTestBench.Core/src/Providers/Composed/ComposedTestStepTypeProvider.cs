using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Core.Providers.Composed;

#nullable enable

/// <summary>
/// Combines test step type providers with the same rule: the first provider, in constructor order,
/// that knows a key or type answers.
/// </summary>
internal sealed class ComposedTestStepTypeProvider : ITestStepTypeProvider
{
	private readonly List<ITestStepTypeProvider> savedTestStepTypeProviders;

	public IEnumerable<ITestStepTypeMetadata> CachedValues =>
		savedTestStepTypeProviders.SelectMany(provider => provider.CachedValues);

	public ComposedTestStepTypeProvider(IEnumerable<ITestStepTypeProvider> collection)
	{
		if (collection == null)
		{
			throw new ArgumentNullException(nameof(collection));
		}

		// Null entries are skipped, and later changes to the source collection are not seen.
		savedTestStepTypeProviders = new List<ITestStepTypeProvider>(collection.Where(provider => provider != null));
	}

	public bool HasType(Type value)
	{
		if (value == null)
		{
			throw new ArgumentNullException(nameof(value));
		}

		return savedTestStepTypeProviders.Any(p => p.HasType(value));
	}

	public bool ExistsInCache(Guid key) => savedTestStepTypeProviders.Any(provider => provider.ExistsInCache(key));

	public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
	{
		ITestStepTypeProvider? provider = savedTestStepTypeProviders.FirstOrDefault(provider => provider.ExistsInCache(key));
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

		// Only the first provider reporting the type is asked. An unknown type yields false with
		// Guid.Empty.
		ITestStepTypeProvider? provider = savedTestStepTypeProviders.FirstOrDefault(provider => provider.HasType(type));
		if (provider == null)
		{
			resolvedKey = Guid.Empty;
			return false;
		}
		return provider.TryResolveKey(type, out resolvedKey);
	}

	public ITestStepTypeMetadata GetFromCache(Guid key) =>
		savedTestStepTypeProviders.FirstOrDefault(provider => provider.ExistsInCache(key)) is not { } matchingProvider
		? throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound)
		: matchingProvider.GetFromCache(key);

	/// <summary>
	/// Always throws NotSupportedException, as the hardware type provider does.
	/// </summary>
	public IPlugin SourcePlugin(IPluginResolver pluginResolver) => throw new NotSupportedException();
}
