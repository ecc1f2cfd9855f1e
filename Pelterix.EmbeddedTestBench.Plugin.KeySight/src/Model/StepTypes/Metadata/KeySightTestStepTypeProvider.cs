/*
 * Builds, in the constructor, a lookup from test step type IDs to their metadata and runtime types
 * by reflecting over the plugin's own assembly, then answers lookups in both directions from that
 * dictionary. InitializeCache pairs each sealed TestStepTypeMetadataBase subclass with the step
 * type named after it and stores the metadata under its ID. Key lookups go straight to the
 * dictionary, while Type lookups scan its values linearly.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes.Metadata;

/// <summary>
/// Implementation of <see cref="ITestStepTypeProvider"/> for plugin specific/ custom <see cref="ITestStepType"/>s.
/// </summary>
public sealed class KeySightTestStepTypeProvider : ITestStepTypeProvider
{
    private static readonly Assembly keySightAssembly = typeof(KeySightTestStepTypeProvider).Assembly;
    private readonly Dictionary<Guid, (ITestStepTypeMetadata Metadata, Type Type)> cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeySightTestStepTypeProvider"/> class.
    /// </summary>
    public KeySightTestStepTypeProvider()
    {
        cache = new Dictionary<Guid, (ITestStepTypeMetadata, Type)>();
        InitializeCache();
    }

    private void InitializeCache()
    {
        // Metadata types are selected by assignability to the TestStepTypeMetadataBase class
        // rather than to an interface, and IsSealed drops abstract bases.
        IEnumerable<Type> metadataTypes = keySightAssembly.DefinedTypes.Cast<Type>()
                                                      .Where(type => (typeof(Core.Model.Tests.Types.TestStepTypeMetadataBase).IsAssignableFrom(type) &&
                                                                      type.IsSealed));

        foreach (Type metadataType in metadataTypes)
        {
            // Every "Metadata" in the class name is removed and the rest is placed in the
            // StepTypes namespace, so a class BarMetadata maps to ...StepTypes.Bar.
            string targetTypeName = "Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes." + metadataType.Name.Replace(nameof(Metadata), string.Empty, StringComparison.Ordinal);
            // The lookup ignores letter case and throws when no such type exists, so a metadata
            // class without a matching step type breaks construction.
            Type resolvedType = keySightAssembly.GetType(targetTypeName, true, true)!;

            ITestStepTypeMetadata metadata = (ITestStepTypeMetadata)metadataType.GetConstructors()[0]
                                                                                .Invoke(null);

            // There is no explicit duplicate check here: a second metadata with the same ID makes
            // Dictionary.Add throw ArgumentException.
            cache.Add(metadata.ID, (metadata, resolvedType));
        }
    }

    /// <inheritdoc/>
    public bool HasType(Type value)
    {
        ArgumentNullException.ThrowIfNull(value);
        // Compares the given Type against the stored type of every cached entry.
        return cache.Values.Any(t => t.Item2 == value);
    }

    #region IEnumerableCache implementation

    /// <inheritdoc/>
    public IEnumerable<ITestStepTypeMetadata> CachedValues => cache.Values.Select(t => t.Metadata);

    /// <inheritdoc/>
    public bool ExistsInCache(Guid key) => cache.ContainsKey(key);

    #endregion

    #region IKeyTypeResolver implementation

    /// <inheritdoc/>
    public bool TryResolveType(Guid key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Type? resolvedType)
    {
        bool contains = cache.TryGetValue(key, out (ITestStepTypeMetadata metadata, Type? type) tuple);
        // On a miss the default tuple leaves resolvedType null.
        resolvedType = tuple.type;
        return contains;
    }

    /// <inheritdoc/>
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        ArgumentNullException.ThrowIfNull(type);

        // A miss yields a default tuple with null Metadata, which is reported as false with
        // Guid.Empty.
        ITestStepTypeMetadata? value = cache.Values.FirstOrDefault(t => t.Type == type).Metadata;

        if (value is null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }

        resolvedKey = value.ID;
        return true;
    }

    /// <inheritdoc/>
    public ITestStepTypeMetadata GetFromCache(Guid key)
    {
        if (cache.TryGetValue(key, out (ITestStepTypeMetadata metadata, Type _) tuple))
        {
            return tuple.metadata;
        }

        throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
    }
    #endregion

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="pluginResolver"/> is null.</exception>
    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        return pluginResolver.GetPluginFromLoadedAssembly(keySightAssembly);
    }
}
