/*
 * Builds a map once, at construction, from hardware type IDs to metadata and type, reading each ID
 * from the HardwareTypeAttribute on the exported types of one assembly. The lookups only read that
 * map, with one exception: the surrogate type and SurrogateGuid are resolved in both directions
 * without ever being cached. A second assembly is kept only to find the owning plugin. A derived
 * provider can override DefaultHardwareTypeMetadata to name a default type.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Providers;

/// <summary> 
/// Generic provider for Hardware Types which loads or reads all HardwareTypes from one assembly.
/// </summary>
public class SingleAssemblyHardwareTypeProvider : IHardwareTypeProvider
{
    /// <summary>
    /// Keyed by attribute ID; each value pairs metadata built from the type with the type itself.
    /// </summary>
    private readonly Dictionary<Guid, (IHardwareTypeMetadata, Type)> cache;
    private readonly Assembly hardwareTypesAssembly;
    /// <summary>
    /// Used only by SourcePlugin and may differ from hardwareTypesAssembly.
    /// </summary>
    private readonly Assembly pluginAssembly;

    /// <inheritdoc />
    public IEnumerable<IHardwareTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

    /// <summary> 
    /// Creates a new <see cref="SingleAssemblyHardwareTypeProvider" />. </summary> <param name="hardwareTypesAssembly">
    /// Assembly containing the HardwareTypes.</param> <param name="pluginAssembly">
    /// Assembly containing the plugin.</param>
    /// <exception cref="ArgumentNullException">
    /// HardwareTypesAssembly or pluginAssembly are null.</exception>
    public SingleAssemblyHardwareTypeProvider(Assembly hardwareTypesAssembly,
                                              Assembly pluginAssembly)
    {
        this.hardwareTypesAssembly = hardwareTypesAssembly ??
                                     throw new ArgumentNullException(nameof(hardwareTypesAssembly));
        this.pluginAssembly = pluginAssembly ?? throw new ArgumentNullException(nameof(pluginAssembly));
        this.cache = new Dictionary<Guid, (IHardwareTypeMetadata, Type)>();

        // Runs after both assemblies are checked and the dictionary is created, since UpdateCache
        // reads the assembly and writes the dictionary.
        this.UpdateCache();
    }

    private void UpdateCache()
    {
        // Only exported types are scanned, and a type without HardwareTypeAttribute is ignored
        // whatever it implements.
        var result = from type in hardwareTypesAssembly.GetExportedTypes()
                     let hardwareTypeAttribute = type.GetCustomAttribute<HardwareTypeAttribute>()
                     where hardwareTypeAttribute is not null
                     select (t: type, hardwareTypeAttribute);

        foreach (var (currentType, hardwareTypeAttribute) in result)
        {
            // A repeated ID aborts construction with ArgumentException; metadata for the new type
            // is built only to supply its display name for the message.
            if (this.cache.TryGetValue(hardwareTypeAttribute.ID, out var knownHardwareType))
            {
                var hardwareTypeMetadata = new HardwareTypeMetadata(currentType);

                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, ExceptionMessages.SameGuid,
                                  hardwareTypeMetadata.DisplayName, knownHardwareType.Item1.DisplayName));
            }

            // Never overwrites an entry, because a duplicate ID has already thrown above.
            this.cache[hardwareTypeAttribute.ID] = (new HardwareTypeMetadata(currentType), currentType);
        }
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        return this.cache.Values.Any(t => t.Item2 == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key) => this.cache.ContainsKey(key);

    /// <inheritdoc />
    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        // Checked before the cache, so the surrogate resolves even though it is never cached, and
        // it wins over any cached type registered under the same ID.
        if (key.Equals(HardwareTypeSurrogate.SurrogateGuid))
        {
            resolvedType = typeof(HardwareTypeSurrogate);
            return true;
        }

        if (this.cache.TryGetValue(key, out var knownHardwareType))
        {
            resolvedType = knownHardwareType.Item2;
            return true;
        }

        resolvedType = null;
        return false;
    }

    /// <inheritdoc />
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        if (type is null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        // Mirrors the surrogate check in TryResolveType, so the surrogate round-trips without a
        // cache entry.
        if (type.Equals(typeof(HardwareTypeSurrogate)))
        {
            resolvedKey = HardwareTypeSurrogate.SurrogateGuid;
            return true;
        }

        // When nothing matches, FirstOrDefault yields a default tuple, so Item1 is null and marks
        // the miss.
        var knownHardwareTypeMetadata = this.cache.Values.FirstOrDefault(t => t.Item2 == type).Item1;

        if (knownHardwareTypeMetadata is null)
        {
            resolvedKey = Guid.Empty;

            return false;
        }

        resolvedKey = knownHardwareTypeMetadata.ID;

        return true;
    }

    /// <inheritdoc />
    public IHardwareTypeMetadata GetFromCache(Guid key)
    {
        // The surrogate is not cached, so SurrogateGuid throws here even though TryResolveType
        // accepts it.
        if (this.cache.TryGetValue(key, out var knownHardwareType))
        {
            return knownHardwareType.Item1;
        }

        throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
    }

    /// <inheritdoc />
    public IPlugin? SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver is null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        // Resolves through pluginAssembly, not the assembly that was scanned for types.
        return pluginResolver.GetPluginFromLoadedAssembly(this.pluginAssembly);
    }

    /// <summary>
    /// Default implementation. Should be overridden in derived class (this providers are sealed).
    /// </summary>
    public virtual IHardwareTypeMetadata DefaultHardwareTypeMetadata() =>
        throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
}
