/*
 * Discovers the step type metadata classes in this assembly at construction. Each one is stored,
 * paired with its step type, in a dictionary keyed by the metadata ID. Lookups by GUID read that
 * dictionary directly, while lookups by type scan its values. Discovery relies on naming: each
 * sealed metadata class needs a matching step type in the StepTypes namespace, and a duplicate ID
 * stops construction with an exception.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.Metadata;

/// <summary>
/// Default instance of <see cref="ITestStepTypeProvider"/>.
/// </summary>
internal sealed class PythonTestStepTypeProvider : ITestStepTypeProvider
{
    /// <summary>
    /// The assembly containing this provider, used both to discover metadata classes and to resolve
    /// the source plugin.
    /// </summary>
    private static readonly Assembly pythonAssembly = Assembly.GetExecutingAssembly();
    private readonly Dictionary<Guid, (ITestStepTypeMetadata Metadata, Type Type)> cache;

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonTestStepTypeProvider"/> class.
    /// </summary>
    public PythonTestStepTypeProvider()
    {
        this.cache = new Dictionary<Guid, (ITestStepTypeMetadata Metadata, Type Type)>();
        this.InitializeCache();
    }

    /// <inheritdoc />
    public IEnumerable<ITestStepTypeMetadata> CachedValues => this.cache.Values.Select(t => t.Metadata);

    /// <inheritdoc />
    public bool HasType(Type value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        return this.cache.Values.Any(t => t.Type == value);
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key)
    {
        return this.cache.ContainsKey(key);
    }

    /// <inheritdoc />
    public bool TryResolveType(Guid key, [NotNullWhen(true)] out Type? resolvedType)
    {
        if (this.cache.TryGetValue(key, out var result))
        {
            resolvedType = result.Type;
            return true;
        }
        else
        {
            resolvedType = null;
            return false;
        }
    }

    /// <inheritdoc />
    public bool TryResolveKey(Type type, out Guid resolvedKey)
    {
        if (type == null)
        {
            throw new ArgumentNullException(nameof(type));
        }

        // When nothing matches, FirstOrDefault returns a default tuple whose Metadata is null; the
        // check below turns that into a false result with Guid.Empty.
        var foundMetadata = this.cache.Values.FirstOrDefault(t => t.Type == type).Metadata;

        if (foundMetadata == null)
        {
            resolvedKey = Guid.Empty;
            return false;
        }
        else
        {
            resolvedKey = foundMetadata.ID;
            return true;
        }
    }

    /// <inheritdoc/>
    public ITestStepTypeMetadata GetFromCache(Guid key)
    {
        if (this.cache.TryGetValue(key, out var value))
        {
            return value.Metadata;
        }
        else
        {
            throw new KeyNotFoundException(Resources.StringLUT.GuidNotResolvable);
        }
    }

    /// <inheritdoc/>
    public IPlugin SourcePlugin(IPluginResolver pluginResolver)
    {
        if (pluginResolver == null)
        {
            throw new ArgumentNullException(nameof(pluginResolver));
        }

        return pluginResolver.GetPluginFromLoadedAssembly(pythonAssembly);
    }

    private void InitializeCache()
    {
        var metadataTypes = pythonAssembly.DefinedTypes
            .Cast<Type>()
            .Where(type => typeof(TestStepTypeMetadataBase).IsAssignableFrom(type) && type.IsSealed);

        foreach (var metadataType in metadataTypes)
        {
            // The step type name is the metadata class name with "Metadata" removed, placed under
            // the StepTypes namespace. For example, PythonScriptStepMetadata maps to
            // ...StepTypes.PythonScriptStep.
            var stepTypeString = $"Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.{metadataType.Name.Replace(nameof(Metadata), string.Empty, StringComparison.Ordinal)}";
            // throwOnError is true, so a metadata class with no matching step type throws instead
            // of returning null; the name lookup ignores case.
            var stepType = pythonAssembly.GetType(stepTypeString, true, true)!;

            // Invokes the first public constructor with no arguments, so that constructor must be
            // parameterless for each metadata class.
            var metadata = (ITestStepTypeMetadata)metadataType.GetConstructors()[0].Invoke(null);

            // Checked before Add, so the error names both conflicting display names rather than
            // raising the generic duplicate-key exception that Add would throw.
            if (this.cache.TryGetValue(metadata.ID, out var exists))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Core.Resources.ExceptionMessages.SameGuid, metadata.DisplayName, exists.Metadata.DisplayName));
            }

            this.cache.Add(metadata.ID, (metadata, stepType));
        }
    }
}
