/*
 * Builds a GUID-keyed cache once, in the constructor, by pairing each sealed UI metadata type in
 * this assembly with a model test step type looked up by name in the core model assembly. A lookup
 * by GUID is a dictionary hit, while a lookup by Type scans the cached values in order. The
 * explicit interface members forward to the public ones and expose the metadata as the base
 * metadata interface. Plugin lookups always resolve against this UI assembly.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.CoreProviders;

/// <summary>
/// The key-type provider for test step types (UI) within the core UI.
/// </summary>
internal sealed class CoreTestStepTypeUiProvider : ITestStepTypeUiProvider
{

    /// <summary>
    /// This static field is shared by all instances and is used both to scan for metadata types and
    /// to resolve the source plugin.
    /// </summary>
    private static readonly Assembly uiAssembly =
        typeof(CoreTestStepTypeUiProvider).Assembly;

    /// <summary>
    /// The key is the ID reported by the constructed metadata instance, and the value pairs that
    /// instance with its model Type.
    /// </summary>
    private readonly Dictionary<Guid,
        (ITestStepTypeUiMetadata TestStepTypeUi, Type TestStepType)> cache;

    /// <inheritdoc />
    public IEnumerable<ITestStepTypeUiMetadata> CachedValues =>
        cache.Values.Select(t => t.TestStepTypeUi);

    IEnumerable<ITestStepTypeMetadata> IEnumerableCache<Guid, ITestStepTypeMetadata>.CachedValues => CachedValues;

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreTestStepTypeUiProvider"/> class.
    /// </summary>
    public CoreTestStepTypeUiProvider()
    {
        // The dictionary must exist before InitializeCache fills it; any exception thrown during
        // the scan escapes the constructor.
        cache = new Dictionary<Guid, (ITestStepTypeUiMetadata, Type)>();
        InitializeCache();
    }

    private void InitializeCache()
    {
        // Model types are looked up in the assembly that defines CoreTestStepTypeProvider.
        Assembly mainAssembly =
            typeof(CoreTestStepTypeProvider)
                .Assembly;

        // Types that are not sealed are skipped, including the base class itself and any
        // intermediate subclasses.
        IEnumerable<Type> foundTypes =
            uiAssembly.DefinedTypes.Cast<Type>()
                .Where(type =>
                    typeof(TestStepTypeUiMetadataBase).IsAssignableFrom(type) &&
                    type.IsSealed);

        foreach (Type definedType in foundTypes)
        {
            // The model type name comes from the UI type name by removing "UiMetadata", e.g.
            // FooTestStepTypeUiMetadata maps to
            // Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.FooTestStepType.
            var typeName =
                "Pelterix.EmbeddedTestBench.Core.Model.Tests.Types." +
                definedType.Name.Replace("UiMetadata", string.Empty, StringComparison.Ordinal);

            // throwOnError is true, so a missing model type throws TypeLoadException and the
            // result is never null. ignoreCase is true, so the name matches without regard to
            // case.
            Type model =
                mainAssembly
                    .GetType(typeName, true, true)!;

            // The first public constructor is invoked with no arguments, so it must be
            // parameterless. A type with no public constructor throws IndexOutOfRangeException
            // here.
            ConstructorInfo ctor =
                definedType.GetConstructors()[0];
            var instance = (ITestStepTypeUiMetadata)ctor.Invoke(null);


            // A second type reporting an ID that is already cached aborts construction; the
            // message names both display names.
            if (cache.TryGetValue(instance.ID, out (ITestStepTypeUiMetadata, Type) value))
            {
                throw new
                    ArgumentException(
                        string.Format(CultureInfo.InvariantCulture,
                            Resources.ExceptionMessages.SameGuid
                            , instance.DisplayName,
                            value.Item1.DisplayName));
            }

            cache.Add(instance.ID, (instance, model));
        }
    }

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // This is a linear scan that compares Type references over all cached pairs.
        return cache.Values.Any(t => t.TestStepType == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key)
    {
        return cache.ContainsKey(key);
    }

    /// <inheritdoc />
    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        if (cache.TryGetValue(key, out (ITestStepTypeUiMetadata TestStepTypeUi, Type TestStepType) union))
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

        // When no pair matches, FirstOrDefault returns the default tuple, whose TestStepTypeUi is
        // null. That null sends the method into the false branch below.
        ITestStepTypeMetadata? metadata = cache.Values.FirstOrDefault(t => t.TestStepType == type).TestStepTypeUi;

        if(metadata is null)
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
        if (cache.TryGetValue(key, out (ITestStepTypeUiMetadata TestStepTypeUi, Type) value))
        {
            return value.TestStepTypeUi;
        }

        // Unlike TryResolveType, a missing key here throws KeyNotFoundException instead of
        // returning false.
        throw new KeyNotFoundException(Resources.ExceptionMessages.GuidInCacheNotFound);
    }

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

        // A resolver that also implements IUiPluginResolver yields the UI plugin; otherwise the
        // plain plugin lookup on the same assembly is used.
        if (pluginResolver is IUiPluginResolver uiPluginResolver)
        {
            return SourceUiPlugin(uiPluginResolver);
        }

        return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
    }
}
