using System.Diagnostics;
using System.Globalization;
using System.Reflection;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Providers.Composed;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

namespace Pelterix.EmbeddedTestBench.Core.Model.Plugin;

/// <summary>
/// Loads the (non-UI) plugins for programs without a user interface, such as the command line.
/// The WPF programs use the UiPluginLoader of Core.UI, which this class follows.
/// </summary>
internal sealed class PluginLoader : IInternalPluginLoader
{
    private readonly string[] pluginFolderPaths;
    private readonly IDictionary<Assembly, IPlugin> loadedPlugins;
    private readonly List<IPluginSettings> pluginSettings;

    /// <inheritdoc />
    public CoreHardwareTypeProvider CoreHardwareTypeProvider { get; }

    /// <inheritdoc />
    public CoreTestStepTypeProvider CoreTestStepTypeProvider { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<IHardwareTypeProvider> HardwareTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<ITestStepTypeProvider> TestStepTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<IAdditionalDataContractTypeProvider> AdditionalTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IEnumerable<IPlugin> LoadedPlugins => this.loadedPlugins.Values;

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginLoader" /> class.
    /// </summary>
    /// <param name="pluginBasePath">Rooted path of the plugin directory; each first-level subfolder is one plugin.</param>
    public PluginLoader(string pluginBasePath)
    {
        ArgumentNullException.ThrowIfNull(pluginBasePath);

        if (string.IsNullOrWhiteSpace(pluginBasePath))
        {
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(pluginBasePath));
        }

        if (!Path.IsPathRooted(pluginBasePath))
        {
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(pluginBasePath));
        }

        this.loadedPlugins = new Dictionary<Assembly, IPlugin>();
        this.pluginSettings = new List<IPluginSettings>();
        this.CoreHardwareTypeProvider = new CoreHardwareTypeProvider();
        this.CoreTestStepTypeProvider = new CoreTestStepTypeProvider();

        this.pluginFolderPaths = Directory.Exists(pluginBasePath)
            ? Directory.GetDirectories(pluginBasePath, "*", SearchOption.TopDirectoryOnly)
            : Array.Empty<string>();

        // The provider collections are built from the plugins loaded here, so LoadPlugins runs first.
        this.LoadPlugins();
        this.HardwareTypeProvidersFromPlugin = this.LoadedPlugins.Select(plugin => plugin.GetHardwareTypeProvider())
            .Where(provider => provider != null).ToList().AsReadOnly();
        this.TestStepTypeProvidersFromPlugin = this.LoadedPlugins.Select(plugin => plugin.GetTestStepTypeProvider())
            .Where(provider => provider != null).ToList().AsReadOnly();
        this.AdditionalTypeProvidersFromPlugin = this.LoadedPlugins.Select(plugin => plugin.GetAdditionalDataContractTypeProvider())
            .Where(provider => provider != null).ToList().AsReadOnly();
    }

    private static Assembly LoadPluginAssemblyWithLoadContext(string pluginPath)
    {
        var loadContext = new PluginLoadContext(pluginPath);
        var assemblyName = new AssemblyName(Path.GetFileNameWithoutExtension(pluginPath));
        return loadContext.LoadFromAssemblyName(assemblyName);
    }

    private static IPlugin? FindAndCreatePlugin(Assembly assembly)
    {
        // Exactly one exported, creatable IPlugin type is required per assembly.
        var pluginTypes = assembly.GetExportedTypes()
            .Where(type => typeof(IPlugin).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
            .ToList();

        if (pluginTypes.Count != 1)
        {
            Trace.TraceInformation($"The assembly \"{assembly.FullName}\" holds {pluginTypes.Count} plugin types; one is required.");
            return null;
        }

        try
        {
            return Activator.CreateInstance(pluginTypes[0]) as IPlugin;
        }
        catch (Exception ex) when (ex is TargetInvocationException or MissingMethodException or MemberAccessException)
        {
            Trace.TraceWarning($"Couldn't load plugin from assembly \"{assembly.FullName}\": \r\n{ex.GetBaseException()}");
            return null;
        }
    }

    /// <summary>
    /// Loads the plugins: each DLL directly in a plugin folder gets its own <see cref="PluginLoadContext"/>.
    /// </summary>
    private void LoadPlugins()
    {
        foreach (string pluginFolderPath in this.pluginFolderPaths)
        {
            foreach (string assemblyInFolder in Directory.GetFiles(pluginFolderPath, "*.dll", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    var assembly = LoadPluginAssemblyWithLoadContext(assemblyInFolder);
                    var plugin = FindAndCreatePlugin(assembly);

                    if (plugin == null)
                    {
                        continue;
                    }

                    // The first plugin found keeps its identifier; later ones with the same are skipped.
                    if (this.loadedPlugins.Values.Any(loaded => loaded.Identifier == plugin.Identifier))
                    {
                        Trace.TraceError(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.PluginIdAlreadyLoaded,
                            assemblyInFolder, plugin.Identifier));
                        continue;
                    }

                    this.loadedPlugins.Add(assembly, plugin);
                    plugin.Initialize();

                    var settings = plugin.RetrieveSettings();
                    if (settings != null)
                    {
                        this.pluginSettings.Add(settings);
                    }
                }
                catch (Exception ex) when (ex is FileLoadException or FileNotFoundException or TypeLoadException or BadImageFormatException or ReflectionTypeLoadException or MissingMemberException)
                {
                    // A DLL that can't be loaded (a native one, or one built against other core
                    // assemblies than the host's) is reported and skipped; the others still load.
                    Trace.TraceWarning($"Couldn't load \"{assemblyInFolder}\": {ex.Message}");
                }
            }
        }
    }

    /// <inheritdoc />
    public IReadOnlyList<IPluginSettings> GetPluginSettings() => this.pluginSettings.AsReadOnly();

    /// <inheritdoc />
    public IPlugin GetPluginFromLoadedAssembly(Assembly assembly)
    {
        ArgumentNullException.ThrowIfNull(assembly);

        if (this.loadedPlugins.TryGetValue(assembly, out IPlugin? plugin))
        {
            return plugin;
        }

        throw new ArgumentException(ExceptionMessages.AssemblyNotLoaded, nameof(assembly));
    }

    /// <inheritdoc />
    public IHardwareTypeProvider GetHardwareTypeProvider()
    {
        // The core provider comes first, then the plugin providers in load order.
        var hardwareTypeProviders = new List<IHardwareTypeProvider> { this.CoreHardwareTypeProvider };
        hardwareTypeProviders.AddRange(this.HardwareTypeProvidersFromPlugin);
        return new ComposedHardwareTypeProvider(hardwareTypeProviders);
    }

    /// <inheritdoc />
    public ITestStepTypeProvider GetTestStepTypeProvider()
    {
        var testStepTypeProviders = new List<ITestStepTypeProvider> { this.CoreTestStepTypeProvider };
        testStepTypeProviders.AddRange(this.TestStepTypeProvidersFromPlugin);
        return new ComposedTestStepTypeProvider(testStepTypeProviders);
    }

    /// <inheritdoc />
    public ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider(ICustomSerializationSurrogateProvider additionalSurrogates)
    {
        // Without extra surrogates the primitive one comes first; plugin providers follow in load order.
        var serializationSurrogateProviders = new List<ICustomSerializationSurrogateProvider>
        {
            additionalSurrogates ?? new PrimitiveSurrogateProvider(),
        };

        serializationSurrogateProviders.AddRange(this.LoadedPlugins.Select(plugin => plugin.GetSerializationSurrogateProvider())
            .Where(provider => provider != null));
        return new SurrogateProviderChain(serializationSurrogateProviders);
    }
}
