/*
 * Builds a map once, at construction, from test step type IDs to pairs of metadata and instance
 * type, using the sealed metadata classes defined in this assembly. Each metadata class is matched
 * by name to its instance type, then instantiated so its ID can be read. After that the lookups
 * only read the map: they resolve an ID to a type, a type back to an ID, or an ID to metadata. The
 * plugin lookup always asks the resolver for the plugin that owns this assembly.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;

/// <summary>
/// Provider for provider test step types metadata.
/// </summary>
internal sealed class CoreTestStepTypeProvider : ITestStepTypeProvider
{
    /// <summary>
    /// Info test step type guid.
    /// </summary>
    public const string InfoTestStepTypeGuid = "{CE82ACB0-1522-4C52-BFE0-ACDF1A7D8038}";

    /// <summary>
    /// Core assembly.
    /// </summary>
    private static readonly Assembly coreAssembly = typeof(CoreTestStepTypeProvider).Assembly;

    /// <summary>
    /// Keyed by metadata ID; each value pairs the metadata instance with the model type it
    /// describes, and InitializeCache is the only writer.
    /// </summary>
    private readonly Dictionary<Guid, (ITestStepTypeMetadata, Type)> cache;

    /// <inheritdoc />
    public IEnumerable<ITestStepTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

    /// <summary>
    /// Creates a new <see cref="CoreTestStepTypeProvider"/>.
    /// </summary>
    public CoreTestStepTypeProvider()
    {
        this.cache = new();

        // The dictionary has to exist before this call, because InitializeCache adds to it
        // directly.
        this.InitializeCache();
    }

    private void InitializeCache()
    {
        // Only sealed subclasses count, so TestStepTypeMetadataBase itself and any non-sealed
        // subclass are skipped.
        var types = from type in coreAssembly.DefinedTypes.Cast<Type>()
                    where typeof(TestStepTypeMetadataBase).IsAssignableFrom(type) && type.IsSealed
                    select type;

        foreach (var type in types)
        {
            // Every occurrence of "Metadata" is removed, not just a suffix; for example, a class
            // named FooMetadata maps to Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Foo.
            string instanceTypeName = "Pelterix.EmbeddedTestBench.Core.Model.Tests.Types." +
                                      type.Name.Replace("Metadata", string.Empty, StringComparison.Ordinal);
            // throwOnError and ignoreCase are both true, so the name match ignores case and a
            // missing instance type makes construction throw.
            var instanceType = coreAssembly.GetType(instanceTypeName, true, true);

            // Relies on the first public constructor taking no arguments; a metadata class whose
            // first constructor needs parameters makes Invoke fail.
            var testStepType = (ITestStepTypeMetadata)type.GetConstructors()[0].Invoke(null);

            // Two metadata classes sharing an ID abort construction with an ArgumentException
            // naming both display names.
            if (this.cache.TryGetValue(testStepType.ID, out var knownMetadata))
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.InvariantCulture, ExceptionMessages.SameGuid,
                    testStepType.DisplayName,
                    knownMetadata.Item1.DisplayName));
            }

            this.cache.Add(testStepType.ID, (testStepType, instanceType));
        }
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Linear scan comparing each cached instance type with value; metadata classes themselves
        // are not stored as types and never match.
        return this.cache.Values.Any(t => t.Item2 == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key) => this.cache.ContainsKey(key);

    /// <inheritdoc />
    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        if (this.cache.TryGetValue(key, out var knownTestStepType))
        {
            resolvedType = knownTestStepType.Item2;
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

        // When nothing matches, FirstOrDefault yields a default tuple, so Item1 is null and
        // signals the miss.
        var knownTestStepType = this.cache.Values.FirstOrDefault(t => t.Item2 == type).Item1;

        if (knownTestStepType is null)
        {
            resolvedKey = Guid.Empty;

            return false;
        }

        resolvedKey = knownTestStepType.ID;

        return true;
    }

    /// <inheritdoc />
    public ITestStepTypeMetadata GetFromCache(Guid key)
    {
        if (this.cache.TryGetValue(key, out var knownTestStepType))
        {
            return knownTestStepType.Item1;
        }

        // Unlike TryResolveType, an unknown key here is an error rather than a false result.
        throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
    }

    /// <inheritdoc />
    public IPlugin? SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver is null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        return pluginResolver.GetPluginFromLoadedAssembly(coreAssembly);
    }
}
