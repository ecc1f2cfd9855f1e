/*
 * Reflects over the plugin's own assembly once, during construction, to map each metadata ID to
 * its metadata instance and the step type that metadata describes. All later lookups by ID or by
 * step type read that map. Each sealed type deriving from TestStepTypeMetadataBase is
 * instantiated, and its step type is found by its name with "Metadata" removed, in the
 * TestStepTypes namespace. A missing step type or a repeated ID makes the constructor throw, so a
 * provider exists only with a complete map of unique IDs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes;

public sealed class DigistantTestStepTypeProvider : ITestStepTypeProvider
{
    /// <summary>
    /// The plugin's own assembly, which is scanned for metadata types.
    /// </summary>
    private static readonly Assembly digistantAssembly = typeof(DigistantTestStepTypeProvider).Assembly;
    /// <summary>
    /// Keyed by metadata ID and filled only by InitializeCache, so its contents stay fixed after
    /// construction.
    /// </summary>
    private readonly Dictionary<Guid, (ITestStepTypeMetadata Metadata, Type StepType)> cache;

    /// <summary>
    /// A lazy projection: each enumeration reads the current cache values.
    /// </summary>
    public IEnumerable<ITestStepTypeMetadata> CachedValues => cache.Values.Select(t => t.Metadata);

    public DigistantTestStepTypeProvider()
    {
        // Create a new cache:
        cache = new();
        // ... and initialize it:
        InitializeCache();
    }

    private void InitializeCache()
    {
        // The abstract DigistantTestStepTypeMetadataBase fails the IsSealed check, so only
        // concrete metadata types are picked up.
        bool predicate(Type type) => typeof(TestStepTypeMetadataBase).IsAssignableFrom(type) && type.IsSealed;

        foreach (var entryType in digistantAssembly.DefinedTypes.Cast<Type>().Where(predicate))
        {
            // For example, DigistantMeasurementTestStepTypeMetadata becomes
            // ...TestStepTypes.DigistantMeasurementTestStepType. Every occurrence of "Metadata" is
            // removed, and the following GetType call ignores case and throws if no such type
            // exists.
            string typeName = $"Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.{entryType.Name.Replace("Metadata", string.Empty, StringComparison.Ordinal)}";

            // Get the actual test step type
            var typeOfStep = digistantAssembly.GetType(typeName, true, true)!;
            // The first public constructor returned is invoked with no arguments, so a constructor
            // that takes parameters makes this call throw.
            var metadata = (ITestStepTypeMetadata) entryType.GetConstructors()[0].Invoke(null);

            // A duplicate ID aborts construction with an ArgumentException that names both
            // metadata display names.
            if (cache.TryGetValue(metadata.ID, out var existingEntry))
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, Core.Resources.ExceptionMessages.SameGuid, metadata.DisplayName, existingEntry.Metadata.DisplayName));
            }

            cache.Add(metadata.ID, new ValueTuple<ITestStepTypeMetadata, Type>(metadata, typeOfStep));
        }
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        ArgumentNullException.ThrowIfNull(value);

        // Matches the step type exactly, so a subclass of a cached step type is not found; each
        // call scans every entry.
        return cache.Values.Any(t => t.StepType == value);
    }

    public bool ExistsInCache(Guid key) => cache.ContainsKey(key);

    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        if (cache.TryGetValue(key, out var step))
        {
            resolvedType = step.StepType;
            return true;
        }
        else
        {
            resolvedType = null;
            return false;
        }
    }

    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        ArgumentNullException.ThrowIfNull(type);

        var metadata = cache.Values.FirstOrDefault(t => t.StepType == type).Metadata;

        // When nothing matches, FirstOrDefault yields the default tuple, whose Metadata is null,
        // and this check detects that case.
        if (metadata is null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }

        resolvedKey = metadata.ID;
        return true;
    }

    public ITestStepTypeMetadata GetFromCache(Guid key)
    {
        if (cache.TryGetValue(key, out var step))
        {
            return step.Metadata;
        }

        // An unknown key throws instead of returning null; ExistsInCache can check a key first.
        throw new KeyNotFoundException(ExceptionMessages.GuidNotResolvable);
    }

    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        return pluginResolver.GetPluginFromLoadedAssembly(digistantAssembly);
    }
}
