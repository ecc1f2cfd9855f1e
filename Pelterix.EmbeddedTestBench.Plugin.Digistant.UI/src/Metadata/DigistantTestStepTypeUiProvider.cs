using System.Globalization;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Metadata;

/// <summary>
/// Provides access to the Digistant test step type UI metadata.
/// </summary>
internal sealed class DigistantTestStepTypeUiProvider : ITestStepTypeUiProvider
{
    /// <summary>
    /// This is the UI assembly. It is scanned for metadata types and is also the key for finding
    /// the owning plugin.
    /// </summary>
    private static readonly Assembly uiAssembly = Assembly.GetExecutingAssembly();

    private readonly Dictionary<Guid, (ITestStepTypeUiMetadata uiMetadata, Type type)> cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="DigistantTestStepTypeUiProvider"/> class.
    /// </summary>
    public DigistantTestStepTypeUiProvider()
    {
        cache = new();
        // The cache is filled once here. A duplicate ID or a missing model type makes construction
        // itself throw.
        InitializeCache();
    }

    // <inheritdoc />
    public IEnumerable<ITestStepTypeUiMetadata> CachedValues => cache.Values.Select(t => t.uiMetadata);

    // <inheritdoc />
    IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

    private void InitializeCache()
    {
        // This is the assembly holding the model test step types, not the UI assembly scanned
        // below.
        var modelAssembly = typeof(DigistantMeasurementTestStepType).Assembly;

        // Only sealed subclasses of the UI metadata base count. Any other type deriving from it is
        // skipped.
        var testStepUiMetadataTypes = uiAssembly.DefinedTypes
            .Cast<Type>()
            .Where(type => typeof(TestStepTypeUiMetadataBase).IsAssignableFrom(type) && type.IsSealed);

        foreach (var currentTestStepUiMetadataType in testStepUiMetadataTypes)
        {
            // The model type name comes from the UI type name with every "UiMetadata" removed. For
            // example, DigistantMeasurementTestStepTypeUiMetadata maps to
            // TestStepTypes.DigistantMeasurementTestStepType.
            var testStepTypeTypeName = "Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes." + currentTestStepUiMetadataType.Name.Replace("UiMetadata", string.Empty, StringComparison.Ordinal);
            // With throwOnError set, a missing model type throws instead of returning null, so the
            // null-forgiving operator holds. The match ignores case.
            var testStepTypeType = modelAssembly.GetType(testStepTypeTypeName, true, true)!;
            // This calls the first public constructor with no arguments, so each metadata type
            // must expose a parameterless constructor there.
            var testStepUiMetadata = (ITestStepTypeUiMetadata)currentTestStepUiMetadataType.GetConstructors()[0].Invoke(null);

            // Two metadata types with the same ID are rejected, and the message names both display
            // names.
            if (cache.TryGetValue(testStepUiMetadata.ID, out var otherTypeInfo))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.SameGuid, testStepUiMetadata.DisplayName, otherTypeInfo.uiMetadata.DisplayName));
            }

            cache.Add(testStepUiMetadata.ID, (testStepUiMetadata, testStepTypeType));
        }
    }

    // <inheritdoc />
    public bool HasType(Type value)
    {
        ArgumentNullException.ThrowIfNull(value);
        return cache.Values.Any(t => t.type == value);
    }

    // <inheritdoc />
    public bool ExistsInCache(Guid key)
    {
        return cache.ContainsKey(key);
    }

    // <inheritdoc />
    public bool TryResolveType(Guid key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Type? resolvedType)
    {
        if (cache.TryGetValue(key, out var typeInfo))
        {
            resolvedType = typeInfo.type;
            return true;
        }

        resolvedType = null;
        return false;
    }

    // <inheritdoc />
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        ArgumentNullException.ThrowIfNull(type);

        // When nothing matches, FirstOrDefault yields a default tuple whose metadata is null. That
        // is what the check below detects.
        var testStepTypeMetadata = cache.Values.FirstOrDefault(t => t.type == type).uiMetadata;
        if (testStepTypeMetadata == null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }

        resolvedKey = testStepTypeMetadata.ID;
        return true;
    }

    // <inheritdoc />
    public ITestStepTypeUiMetadata GetFromCache(Guid key)
    {
        if (cache.TryGetValue(key, out var typeInfo))
        {
            return typeInfo.uiMetadata;
        }

        throw new KeyNotFoundException(Resources.ExceptionMessages.GuidNotResolvable);
    }

    // <inheritdoc />
    ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key)
    {
        return GetFromCache(key);
    }

    //<inheritdoc />
    public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        return pluginResolver.GetUiPluginFromLoadedAssembly(uiAssembly);
    }

    //<inheritdoc />
    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        // A resolver that also resolves UI plugins is sent to the UI plugin lookup, and the plain
        // plugin lookup is the fallback.
        if (pluginResolver is IUiPluginResolver uiPluginResolver)
        {
            return SourceUiPlugin(uiPluginResolver);
        }

        return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
    }
}
