/*
 * Serves the sample plugin's step types to the UI. The UI metadata comes from a dictionary built
 * once in the constructor, while type and key lookups are forwarded to the model plugin's
 * provider. The explicit interface members expose the same UI metadata through the plain metadata
 * interfaces. SourcePlugin and SourceUiPlugin both resolve the plugin from this UI assembly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Metadata;

/// <summary>
/// The test step types of the sample plugin with their UI metadata: every sealed
/// <see cref="TestStepTypeUiMetadataBase" /> of this assembly; the step types themselves are resolved
/// by the model plugin's provider.
/// </summary>
internal sealed class SamplePluginTestStepTypeUiProvider : ITestStepTypeUiProvider
{
    /// <summary>
    /// The plugin resolvers are asked about this UI assembly, not the model assembly.
    /// </summary>
    private static readonly Assembly uiAssembly = Assembly.GetExecutingAssembly();

    private readonly SamplePluginTestStepTypeProvider modelProvider = new();

    private readonly Dictionary<Guid, ITestStepTypeUiMetadata> cache;

    public SamplePluginTestStepTypeUiProvider()
    {
        // Every sealed subclass of TestStepTypeUiMetadataBase in this assembly is created through
        // its parameterless constructor and keyed by its ID. A type without such a constructor
        // makes Activator throw, and two metadata objects with the same ID make ToDictionary throw
        // ArgumentException; both happen while the provider is constructed.
        cache = uiAssembly.DefinedTypes
            .Where(type => typeof(TestStepTypeUiMetadataBase).IsAssignableFrom(type) && type.IsSealed)
            .Select(type => (ITestStepTypeUiMetadata)Activator.CreateInstance(type)!)
            .ToDictionary(metadata => metadata.ID);
    }

    public IEnumerable<ITestStepTypeUiMetadata> CachedValues => cache.Values;

    IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

    /// <summary>
    /// Type checks belong to the model provider, so a type counts as known even when this assembly
    /// has no UI metadata for it.
    /// </summary>
    public bool HasType(Type value) => modelProvider.HasType(value);

    public bool ExistsInCache(Guid key) => cache.ContainsKey(key);

    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType) => modelProvider.TryResolveType(key, out resolvedType);

    public bool TryResolveKey(Type type, out Guid resolvedKey) => modelProvider.TryResolveKey(type, out resolvedKey);

    /// <summary>
    /// An unknown key throws KeyNotFoundException instead of returning null; ExistsInCache tests a
    /// key without throwing.
    /// </summary>
    public ITestStepTypeUiMetadata GetFromCache(Guid key)
        => cache.TryGetValue(key, out var metadata) ? metadata : throw new KeyNotFoundException(Resources.StringLUT.ERROR_GuidCannotBeResolved);

    ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key) => GetFromCache(key);

    public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);
        return pluginResolver.GetUiPluginFromLoadedAssembly(uiAssembly);
    }

    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);

        // As PythonTestStepTypeUiProvider: both paths give the UI plugin that loaded this assembly.
        return pluginResolver is IUiPluginResolver uiPluginResolver
            ? SourceUiPlugin(uiPluginResolver)
            : pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
    }
}
