/*
 * Maps three data contract types of this plugin to fixed GUIDs, so serialized detail results can
 * name their types by key and be resolved back to them later. One static dictionary, built once
 * per process, serves both directions. Lookups by GUID read the dictionary directly, while lookups
 * by type scan its values. MapToGuid checks CanMap first, so an unknown type throws
 * NotSupportedException before the reverse scan runs.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

/// <summary>
/// A provider for datacontract types declared inside this plugin.
/// </summary>
public sealed class PythonDetailDataContractTypeProvider : IAdditionalDataContractTypeProvider
{
    /// <summary>
    /// "B" is the braces format of Guid.ParseExact, so each literal below must keep its braces and
    /// hyphens, or type initialization throws.
    /// </summary>
    private const string GuidFormat = "B";
    private static readonly Guid columnHeadersGuid = Guid.ParseExact("{CD885585-BC43-48CD-9CA6-C8B5D1853A76}", GuidFormat);
    private static readonly Guid singlePythonDataLineGuid = Guid.ParseExact("{17B1F687-E0C0-4B5C-86AF-1D8DC5F4AF6E}", GuidFormat);
    private static readonly Guid pythonDetailResultsGuid = Guid.ParseExact("{5CBF4B59-8CC1-42BE-88DC-85956866757D}", GuidFormat);

    /// <summary>
    /// Keys are unique by Dictionary rules, and each type is also added only once, which lets the
    /// reverse lookup in MapToGuid find a single key.
    /// </summary>
    private static readonly Dictionary<Guid, Type> mappedTypes;
    private readonly Assembly containingAssembly;

    static PythonDetailDataContractTypeProvider()
    {
        mappedTypes = new Dictionary<Guid, Type>();
        mappedTypes.Add(pythonDetailResultsGuid, typeof(PythonDetailResult));
        mappedTypes.Add(columnHeadersGuid, typeof(ColumnHeader));
        mappedTypes.Add(singlePythonDataLineGuid, typeof(SinglePythonDataLine));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonDetailDataContractTypeProvider"/> class.
    /// </summary>
    public PythonDetailDataContractTypeProvider()
    {
        // The assembly that defines this provider, regardless of where the provider is created;
        // SourcePlugin uses it to resolve the plugin.
        this.containingAssembly = typeof(PythonDetailDataContractTypeProvider).Assembly;
    }

    /// <inheritdoc/>
    public bool CanMap(Type type)
    {
        // A linear scan over the values, since the dictionary is keyed by GUID and not by type.
        return mappedTypes.Any(kvp => kvp.Value == type);
    }

    /// <inheritdoc/>
    public Guid MapToGuid(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        if (!this.CanMap(type))
        {
            throw new NotSupportedException(
                string.Format(Thread.CurrentThread.CurrentCulture, Resources.StringLUT.CannotMapTypeFormat, type.FullName.ToString()));
        }

        // This cannot throw, because CanMap has just confirmed that a matching entry exists.
        return mappedTypes.First(kvp => kvp.Value == type).Key;
    }

    /// <inheritdoc/>
    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver == null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        return pluginResolver.GetPluginFromLoadedAssembly(this.containingAssembly);
    }

    /// <inheritdoc/>
    public bool ExistsInCache(Guid key)
    {
        return mappedTypes.ContainsKey(key);
    }

    /// <inheritdoc/>
    public bool TryResolveType(Guid key, out Type? resolvedType)
    {
        return mappedTypes.TryGetValue(key, out resolvedType);
    }

    /// <inheritdoc/>
    public Type GetFromCache(Guid key)
    {
        if (mappedTypes.TryGetValue(key, out var result))
        {
            return result;
        }
        else
        {
            throw new KeyNotFoundException(Resources.StringLUT.GuidNotResolvable);
        }
    }
}
