/*
 * Builds a GUID-keyed cache once, in the constructor, from the model assembly's exported types
 * that both implement ITestStepType and carry TestStepTypeAttribute. Each such type is stored with
 * a TestStepTypeUiMetadata built from it, keyed by the attribute's ID. A lookup by GUID is a
 * dictionary hit, while a lookup by Type scans the values in order. The UI assembly is used only
 * to resolve the source plugin.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers;

/// <summary>
///     Contains a record of all test step types, which are exported in a single assembly.
/// </summary>
public class SingleAssemblyTestStepTypeUiProvider :
    ITestStepTypeUiProvider
{
    /// <summary>
    /// The key is TestStepTypeAttribute.ID, whereas TryResolveKey returns UiMetaData.ID.
    /// </summary>
    private readonly Dictionary<Guid,
        (ITestStepTypeUiMetadata UiMetaData, Type TestStepType)> cache;

    /// <summary>
    /// Only the exported types of this assembly are scanned for test step types.
    /// </summary>
    private readonly Assembly testStepTypeAssembly;
    private readonly Assembly uiAssembly;

    /// <summary>
    ///     Creates a collection of metadata from all exported <see cref="ITestStepType" />s from the given
    ///     <paramref name="testStepTypeAssembly" />. And add it to the <see cref="cache" />.
    /// </summary>
    /// <param name="testStepTypeAssembly">The <see cref="Assembly" />, which exports the test step type (model).</param>
    /// <param name="uiAssembly">The <see cref="Assembly" />, which exports the test step type (UI).</param>
    /// <exception cref="ArgumentNullException">
    ///     If the given <paramref name="testStepTypeAssembly" /> is <see langword="null" />.
    /// </exception>
    /// <exception cref="ArgumentNullException">
    ///     If the given <paramref name="uiAssembly" /> is <see langword="null" />.
    /// </exception>
    public SingleAssemblyTestStepTypeUiProvider(Assembly testStepTypeAssembly,
        Assembly uiAssembly)
    {
        // Arguments are checked in order, so when both are null the exception names
        // testStepTypeAssembly.
        this.testStepTypeAssembly = testStepTypeAssembly ?? throw new ArgumentNullException(nameof(testStepTypeAssembly));
        this.uiAssembly = uiAssembly ?? throw new ArgumentNullException(nameof(uiAssembly));

        cache =
            new Dictionary<Guid, (ITestStepTypeUiMetadata UiMetaData, Type TestStepType)>();

        UpdateCache();
    }

    /// <inheritdoc />
    public IEnumerable<ITestStepTypeUiMetadata> CachedValues =>
        cache.Values.Select(t => t.UiMetaData);

    IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

    private void UpdateCache()
    {
        // The query is lazy and runs inside the foreach below. Only public types are seen, and
        // GetCustomAttribute throws AmbiguousMatchException if a type carries the attribute more
        // than once.
        var exportedTestStepTypes = testStepTypeAssembly.GetExportedTypes()
            .Select(currentType => new
            {
                currentType,
                testStepTypeAttribute = currentType.GetCustomAttribute<TestStepTypeAttribute>()
            })
            .Where(a => typeof(ITestStepType).IsAssignableFrom(a.currentType) && a.testStepTypeAttribute != null)
            .Select(a =>
                (a.currentType, a.testStepTypeAttribute!));

        foreach ((Type currentType, TestStepTypeAttribute testStepTypeAttribute) in exportedTestStepTypes)
        {
            // A repeated attribute ID aborts construction with InvalidOperationException,
            // formatted in the invariant culture.
            if (cache.ContainsKey(testStepTypeAttribute.ID))
            {
                throw new InvalidOperationException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.ExceptionMessages.DuplicatedGuidFormat,
                        testStepTypeAttribute.ID));
            }

            cache[testStepTypeAttribute.ID] =
                (new TestStepTypeUiMetadata(currentType), currentType);
        }
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // This compares Type references across every cached pair; the first match is enough.
        return cache.Values.Any(t => t.TestStepType == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key)
    {
        return cache.ContainsKey(key);
    }

    /// <inheritdoc />
    public bool TryResolveType(Guid key,
        [NotNullWhen(true)] out Type? resolvedType)
    {
        // A miss sets resolvedType to null and returns false instead of throwing.
        if (cache.TryGetValue(key, out (ITestStepTypeUiMetadata UiMetaData, Type TestStepType) union))
        {
            resolvedType = union.TestStepType;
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

        // When no pair matches, the default tuple's UiMetaData is null, so the method reports
        // false with Guid.Empty.
        ITestStepTypeMetadata? metadata = cache.Values.FirstOrDefault(t => t.TestStepType == type).UiMetaData;

        if (metadata is null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }

        resolvedKey = metadata.ID;
        return true;
    }

    /// <inheritdoc />
    public ITestStepTypeUiMetadata GetFromCache(Guid key)
    {
        // A missing key throws KeyNotFoundException; use ExistsInCache or TryResolveType to test
        // first.
        if (cache.TryGetValue(key, out (ITestStepTypeUiMetadata UiMetaData, Type) value))
        {
            return value.UiMetaData;
        }

        throw new KeyNotFoundException(Resources.ExceptionMessages.GuidInCacheNotFound);
    }

    /// <summary>
    /// This explicit implementation forwards to the public method, widening the result to
    /// ITestStepTypeMetadata.
    /// </summary>
    ITestStepTypeMetadata ICache<Guid, ITestStepTypeMetadata>.GetFromCache(Guid key)
    {
        return GetFromCache(key);
    }

    /// <inheritdoc />
    public IUiPlugin SourceUiPlugin(IUiPluginResolver pluginResolver)
    {
        if (pluginResolver is null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        return pluginResolver.GetUiPluginFromLoadedAssembly(uiAssembly);
    }

    /// <inheritdoc />
    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver is null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        // A resolver that is also an IUiPluginResolver yields the UI plugin; either way the lookup
        // uses the UI assembly, not the model assembly.
        if (pluginResolver is IUiPluginResolver uiPluginResolver)
        {
            return SourceUiPlugin(uiPluginResolver);
        }

        return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
    }
}
