/*
 * Builds a map once, in the constructor, from test step type IDs to metadata and type. Entries
 * come from the exported types of one assembly that both implement ITestStepType and carry
 * TestStepTypeAttribute. All lookups read that map. The same assembly is also used to find the
 * owning plugin.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Providers;

/// <summary> Generic provider for TestStepTypes which loads or reads all TestStepTypes from one assembly.</summary>
public class SingleAssemblyTestStepTypeProvider : ITestStepTypeProvider
{
    /// <summary>
    /// Keyed by attribute ID; each value pairs metadata built from the type with the type itself,
    /// and UpdateCache is the only writer.
    /// </summary>
    private readonly Dictionary<Guid, (ITestStepTypeMetadata, Type)> cache;
    private readonly Assembly assembly;

    /// <inheritdoc  />
    public IEnumerable<ITestStepTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Item1);

    /// <summary> 
    /// Creates a new <see cref="SingleAssemblyTestStepTypeProvider" />. </summary> <param name="assembly">
    /// Assembly Containing all TestStepTypes.</param>
    /// <exception cref="ArgumentNullException">
    /// Assembly is null.</exception>
    public SingleAssemblyTestStepTypeProvider(Assembly assembly)
    {
        this.assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        this.cache = new();

        // Runs after the dictionary is created, since UpdateCache writes into it.
        this.UpdateCache();
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Linear scan comparing each cached type with value.
        return this.cache.Values.Any(t => t.Item2 == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key) => this.cache.ContainsKey(key);

    /// <inheritdoc />
    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        if (this.cache.TryGetValue(key, out var knownTestStepType))
        {
            resolvedType =  knownTestStepType.Item2;
            return true;
        }

        resolvedType = null;
        return false;
    }

    /// <inheritdoc />
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        // There is no null check here; a null type matches no entry, so the method returns false
        // with Guid.Empty instead of throwing.
        var knownTestStepType = this.cache.Values.FirstOrDefault(t => t.Item2 == type).Item1;

        // A default tuple from FirstOrDefault has a null Item1, which marks a miss.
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

        // An unknown key throws here, whereas TryResolveType returns false for it.
        throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
    }

    /// <inheritdoc />
    public IPlugin? SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver is null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        return pluginResolver.GetPluginFromLoadedAssembly(this.assembly);
    }

    private void UpdateCache()
    {
        // Both conditions are required: a type with the attribute that does not implement
        // ITestStepType is skipped, and so is an implementer without the attribute.
        var result = from currentType in this.assembly.GetExportedTypes()
                     let testStepTypeAttribute = currentType.GetCustomAttribute<TestStepTypeAttribute>()
                     where typeof(ITestStepType).IsAssignableFrom(currentType) && testStepTypeAttribute is not null
                     select (currentType, testStepTypeAttribute);

        foreach (var (currentType, testStepTypeAttribute) in result)
        {
            // A repeated ID aborts construction with an InvalidOperationException that names the
            // ID.
            if (this.cache.ContainsKey(testStepTypeAttribute.ID))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    ExceptionMessages.DuplicatedGuidFormat, testStepTypeAttribute.ID));
            }

            // Never overwrites an entry, because a duplicate has already thrown above.
            this.cache[testStepTypeAttribute.ID] = (new TestStepTypeMetadata(currentType), currentType);
        }
    }
}
