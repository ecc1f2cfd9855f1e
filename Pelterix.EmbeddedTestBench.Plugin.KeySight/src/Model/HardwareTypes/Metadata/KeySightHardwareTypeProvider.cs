/*
 * Builds, at construction, a lookup from hardware type IDs to their metadata and runtime types by
 * reflecting over the plugin's own assembly, then answers lookups in both directions from that
 * dictionary. InitializeCache finds the sealed metadata types, derives each hardware type's name
 * from its metadata class name, instantiates the metadata and stores the pair under the metadata
 * ID. Lookups by key go straight to the dictionary, while lookups by Type scan its values
 * linearly.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes.Metadata;

/// <summary>
/// Implementation of <see cref="IHardwareTypeProvider"/> for plugin specific/ custom <see cref="IHardwareType"/>s.
/// </summary>
public class KeySightHardwareTypeProvider : IHardwareTypeProvider
{
    private static readonly Assembly keySightAssembly = typeof(KeySightHardwareTypeProvider).Assembly;
    /// <summary>
    /// Keyed by metadata ID; each entry pairs the metadata instance with the hardware type it
    /// describes, and only InitializeCache adds to it.
    /// </summary>
    private readonly Dictionary<Guid, (IHardwareTypeMetadata Metadata, Type Type)> cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeySightHardwareTypeProvider"/> class.
    /// </summary>
    public KeySightHardwareTypeProvider()
    {
        cache = new Dictionary<Guid, (IHardwareTypeMetadata, Type)>();
        // Runs inside the constructor, so a missing target type, an unusable constructor or a
        // duplicate ID makes construction itself throw.
        InitializeCache();
    }

    private void InitializeCache()
    {
        // The IsSealed check leaves out interfaces and abstract base classes, which can be
        // assignable but could not be instantiated below.
        IEnumerable<Type> metadataTypes = keySightAssembly.DefinedTypes.Cast<Type>()
                                                          .Where(type => typeof(IHardwareTypeMetadata).IsAssignableFrom(type) &&
                                                                         type.IsSealed);

        foreach (Type metadataType in metadataTypes)
        {
            // Every "Metadata" in the class name is removed and the rest is placed in the
            // HardwareTypes namespace, so a class FooMetadata maps to ...HardwareTypes.Foo.
            string targetTypeName = "Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes." + metadataType.Name.Replace(nameof(Metadata), string.Empty, StringComparison.Ordinal);
            // With throwOnError and ignoreCase both true, the lookup ignores letter case and
            // throws instead of returning null when no type matches.
            Type resolvedType = keySightAssembly.GetType(targetTypeName, true, true)!;

            // The first public constructor is invoked with no arguments, so it must take no
            // parameters.
            IHardwareTypeMetadata metadata = (IHardwareTypeMetadata)metadataType.GetConstructors()[0]
                                                                                .Invoke(null);

            // Duplicate IDs are rejected with a message naming both display names.
            if (cache.TryGetValue(metadata.ID, out (IHardwareTypeMetadata metadata, Type _) tuple))
            {
                throw new ArgumentException(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    Core.Resources.ExceptionMessages.SameGuid,
                    metadata.DisplayName,
                    tuple.metadata.DisplayName));
            }

            cache.Add(metadata.ID, (metadata, resolvedType));
        }
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
    public bool HasType(Type value)
    {
        ArgumentNullException.ThrowIfNull(value);
        return cache.Values.Any(t => t.Item2 == value);
    }

    #region IEnumerableCache implementation

    /// <inheritdoc/>
    public IEnumerable<IHardwareTypeMetadata> CachedValues => cache.Values.Select(t => t.Metadata);

    /// <inheritdoc/>
    public bool ExistsInCache(Guid key) => cache.ContainsKey(key);

    #endregion IEnumerableCache implementation

    #region IKeyTypeResolver implementation

    /// <inheritdoc/>
    public bool TryResolveType(Guid key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Type? resolvedType)
    {
        bool contains = cache.TryGetValue(key, out (IHardwareTypeMetadata metadata, Type? type) tuple);
        // On a miss the tuple is default, so resolvedType is null.
        resolvedType = tuple.type;
        return contains;
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="type"/> is null.</exception>
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        ArgumentNullException.ThrowIfNull(type);

        // When nothing matches, FirstOrDefault yields a default tuple whose Metadata is null,
        // which the check below turns into false with Guid.Empty.
        IHardwareTypeMetadata? value = cache.Values.FirstOrDefault(t => t.Type == type).Metadata;

        if (value is null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }

        resolvedKey = value.ID;
        return true;
    }

    /// <inheritdoc/>
    public IHardwareTypeMetadata GetFromCache(Guid key)
    {
        if (cache.TryGetValue(key, out (IHardwareTypeMetadata metadata, Type _) tuple))
        {
            return tuple.metadata;
        }

        throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
    }

    #endregion IKeyTypeResolver implementation

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="pluginResolver"/> is null.</exception>
    public virtual IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        return pluginResolver.GetPluginFromLoadedAssembly(keySightAssembly);
    }

    /// <inheritdoc/>
    public IHardwareTypeMetadata DefaultHardwareTypeMetadata()
    {
        // No default hardware type is defined here, so every call throws.
        throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
    }
}
