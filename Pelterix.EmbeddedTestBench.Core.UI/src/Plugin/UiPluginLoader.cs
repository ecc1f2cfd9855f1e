/*
 * Discovers plugins in the first-level subfolders of a base path and loads each DLL through its
 * own PluginLoadContext. It keeps either UI plugins or model-only plugins per folder, initializes
 * them and collects their settings. All loading happens once in the constructor: LoadPlugins must
 * fill the two assembly-keyed dictionaries before the Create* methods read them into fixed
 * provider collections. The public Get* methods then build a fresh composite on each call, with a
 * core provider first and plugin providers after it. Load failures of single DLLs are reported
 * through message boxes or trace output and do not stop loading of the remaining DLLs.
 */
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tools;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Providers.Composed;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;
using Pelterix.EmbeddedTestBench.Core.UI.Providers;
using Pelterix.EmbeddedTestBench.Core.UI.Providers.Composed;
using Pelterix.EmbeddedTestBench.Core.UI.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;

using IMenuProvider = Pelterix.EmbeddedTestBench.Core.Interfaces.UI.IMenuProvider;
using ExceptionMessages = Pelterix.EmbeddedTestBench.Core.Resources.ExceptionMessages;

namespace Pelterix.EmbeddedTestBench.Core.UI.Plugin;

/// <inheritdoc cref="IInternalLoadedUiPluginsManager" />
internal sealed class UiPluginLoader : IInternalLoadedUiPluginsManager
{
    /// <summary>
    /// Absolute paths of the first-level subfolders of the plugin base path, captured once in the
    /// constructor; empty when the base path does not exist.
    /// </summary>
    private readonly string[] pluginFolderPaths;
    /// <summary>
    /// Model-only plugins keyed by the assembly they came from; only filled for folders that
    /// contain no UI plugin.
    /// </summary>
    private readonly IDictionary<Assembly, IPlugin> loadedPlugins;
    /// <summary>
    /// UI plugins keyed by their assembly; also consulted first by GetPluginFromLoadedAssembly.
    /// </summary>
    private readonly IDictionary<Assembly, IUiPlugin> loadedUiPlugins;
    /// <summary>
    /// Settings from UI plugins and model plugins, appended in load order; plugins returning null
    /// settings add nothing.
    /// </summary>
    private readonly List<IPluginSettings> pluginSettings;

    /// <summary>
    /// Test step UI providers from UI plugins only, fixed after construction and combined with the
    /// core UI provider in GetTestStepTypeUiProvider.
    /// </summary>
    private readonly IReadOnlyCollection<ITestStepTypeUiProvider> testStepTypeUiProvidersFromPlugin;

    /// <inheritdoc />
    public CoreHardwareTypeProvider CoreHardwareTypeProvider { get; }

    /// <inheritdoc />
    public CoreTestStepTypeProvider CoreTestStepTypeProvider { get; }

    /// <inheritdoc />
    public CoreTestStepTypeUiProvider CoreTestStepTypeUiProvider { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<IHardwareTypeProvider> HardwareTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<ITestStepTypeProvider> TestStepTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IReadOnlyCollection<IAdditionalDataContractTypeProvider> AdditionalTypeProvidersFromPlugin { get; }

    /// <inheritdoc />
    public IEnumerable<IUiPlugin> LoadedUiPlugins => this.loadedUiPlugins.Values;

    /// <inheritdoc />
    public IEnumerable<IPlugin> LoadedPlugins => this.loadedUiPlugins.Values.Concat(this.loadedPlugins.Values);

    /// <inheritdoc />
    public IEnumerable<ITool> LoadedTools => this.loadedUiPlugins.Values.SelectMany(plugin => plugin.GetTools());

    /// <summary>
    /// Initializes a new instance of the <see cref="UiPluginLoader" /> class.
    /// </summary>
    /// <param name="pluginBasePath">
    /// Path of the plugin directory, can't be <see langword="null" /> or empty.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// if <paramref name="pluginBasePath" /> is <see langword="null" />.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// if <paramref name="pluginBasePath" /> consists only of white-space characters.
    /// or
    /// if <paramref name="pluginBasePath" /> is not a rooted path.
    /// </exception>
    public UiPluginLoader(string pluginBasePath)
    {
        // Null is checked separately so that it raises ArgumentNullException rather than the
        // ArgumentException used for blank strings.
        if (pluginBasePath == null)
        {
            throw new ArgumentNullException(nameof(pluginBasePath));
        }

        if (string.IsNullOrWhiteSpace(pluginBasePath))
        {
            throw new ArgumentException(
                ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces,
                nameof(pluginBasePath));
        }

        // A relative path is rejected even if it would resolve against the current directory.
        if (!Path.IsPathRooted(pluginBasePath))
        {
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(pluginBasePath));
        }

        this.loadedPlugins = new Dictionary<Assembly, IPlugin>();
        this.loadedUiPlugins = new Dictionary<Assembly, IUiPlugin>();
        this.pluginSettings = new List<IPluginSettings>();
        // The core providers are created before the directory check so that the Get* methods still
        // return core-only composites when no plugins exist.
        this.CoreHardwareTypeProvider = new CoreHardwareTypeProvider();
        this.CoreTestStepTypeProvider = new CoreTestStepTypeProvider();
        this.CoreTestStepTypeUiProvider = new CoreTestStepTypeUiProvider();

        // For now, plugins are just base self-contained folders located directly under the specified plugin base path,
        // so we can obtain all plugin folder paths by enumerating the first-level subdirectories of the plugin base
        // path.
        if (!Directory.Exists(pluginBasePath))
        {
            // A missing base directory is not an error: every plugin collection is empty and
            // LoadPlugins is never run.
            this.pluginFolderPaths = Array.Empty<string>();
            this.HardwareTypeProvidersFromPlugin = Array.Empty<IHardwareTypeProvider>();
            this.TestStepTypeProvidersFromPlugin = Array.Empty<ITestStepTypeProvider>();
            this.testStepTypeUiProvidersFromPlugin = Array.Empty<ITestStepTypeUiProvider>();
            this.AdditionalTypeProvidersFromPlugin = Array.Empty<IAdditionalDataContractTypeProvider>();
            return;
        }

        var pluginFolderPathsEnumerable = Directory.EnumerateDirectories(
            pluginBasePath,
            "*",
            SearchOption.TopDirectoryOnly);
        // Materialized here so that LoadPlugins walks a fixed folder list.
        this.pluginFolderPaths = pluginFolderPathsEnumerable.ToArray();

        // Must run before the Create* calls below, which read loadedPlugins and loadedUiPlugins
        // and would otherwise produce empty collections.
        this.LoadPlugins();
        this.HardwareTypeProvidersFromPlugin = this.CreateHardwareTypeProvidersFromPlugin();
        this.TestStepTypeProvidersFromPlugin = this.CreateTestStepTypeProvidersFromPlugins();
        this.testStepTypeUiProvidersFromPlugin = this.CreateTestStepTypeUiProvidersFromPlugins();
        this.AdditionalTypeProvidersFromPlugin = this.CreateAdditionalTypeProvidersFromPlugin();
    }

    /// <summary>
    /// Each DLL gets a new load context built from its full path, and the assembly name is taken
    /// from the file name, e.g. "Plugins/Motor/Motor.Driver.dll" gives "Motor.Driver".
    /// </summary>
    private static Assembly LoadPluginAssemblyWithLoadContext(string pluginPath)
    {
        var loadContext = new PluginLoadContext(pluginPath);
        var assemblyName = new AssemblyName(Path.GetFileNameWithoutExtension(pluginPath));
        return loadContext.LoadFromAssemblyName(assemblyName);
    }

    /// <summary>
    /// Returns null, after a trace warning, when the instance cannot be created; exceptions other
    /// than the three caught here propagate to LoadPlugins.
    /// </summary>
    private static IPlugin? CreatePlugin(Type pluginType, string assemblyFullName)
    {
        try
        {
            return Activator.CreateInstance(pluginType) as IPlugin;
        }
        catch (TargetInvocationException ex)
        {
            // GetBaseException unwraps the reflection wrapper so the trace shows the exception the
            // plugin constructor itself threw.
            Trace.TraceWarning(
                $"Couldn't load plugin from assembly \"{assemblyFullName}\". " +
                $"The constructor threw an exception: \r\n{ex.GetBaseException()}");
            return null;
        }
        catch (MissingMethodException ex)
        {
            Trace.TraceWarning(
                $"Couldn't load plugin from assembly \"{assemblyFullName}\". " +
                $"There's no public parameterless constructor of the plugin type (\"{pluginType.FullName}\"): \r\n{ex}");
            return null;
        }
        catch (MemberAccessException ex)
        {
            Trace.TraceWarning(
                $"Couldn't load plugin from assembly \"{assemblyFullName}\". " +
                $"The constructor of the plugin type (\"{pluginType.FullName}\") couldn't be accessed: \r\n{ex}");
            return null;
        }
    }

    /// <summary>
    /// Same creation and error handling as CreatePlugin, but for UI plugin types and with
    /// UI-specific trace messages.
    /// </summary>
    private static IUiPlugin? CreateUiPlugin(Type uiPluginType, string assemblyFullName)
    {
        try
        {
            return Activator.CreateInstance(uiPluginType) as IUiPlugin;
        }
        catch (TargetInvocationException ex)
        {
            Trace.TraceWarning(
                $"Couldn't load UI plugin from assembly \"{assemblyFullName}\". " +
                $"The constructor threw an exception: \r\n{ex.GetBaseException()}");
            return null;
        }
        catch (MissingMethodException ex)
        {
            Trace.TraceWarning(
                $"Couldn't load UI plugin from assembly \"{assemblyFullName}\". " +
                $"There's no public parameterless constructor of the UI plugin type (\"{uiPluginType.FullName}\"): " +
                $"\r\n{ex}");
            return null;
        }
        catch (MemberAccessException ex)
        {
            Trace.TraceWarning(
                $"Couldn't load UI plugin from assembly \"{assemblyFullName}\". " +
                $"The constructor of the UI plugin type (\"{uiPluginType.FullName}\") couldn't be accessed: \r\n{ex}");
            return null;
        }
    }


    /// <summary>
    /// Every exported type assignable to IUiPlugin counts toward the total here, abstract ones
    /// included. Only an assembly with exactly one such type produces a plugin; zero or several
    /// only trace and return null.
    /// </summary>
    private static IUiPlugin? FindAndCreateUiPlugin(Assembly assembly)
    {
        var uiPluginTypes = new List<Type>(
            assembly.GetExportedTypes()
                .Where(type => typeof(IUiPlugin).IsAssignableFrom(type)));

        switch (uiPluginTypes.Count)
        {
            case 1:
                return CreateUiPlugin(uiPluginTypes[0], assembly.FullName!);
            case 0:
                Trace.TraceInformation($"No UI plugin in the assembly \"{assembly.FullName}\".");
                break;
            default:
                Trace.TraceInformation(
                    $"Skipped the assembly \"{assembly.FullName}\" because " +
                    $"the number of UI plugins in this assembly ({uiPluginTypes.Count}) is greater than one.");
                break;
        }

        return null;
    }

    private static IPlugin? FindAndCreatePlugin(Assembly assembly)
    {
        // Model-only plugins: exported IPlugin types that are not UI plugins, chosen by the same
        // exactly-one rule as the UI plugins.
        var pluginTypes = new List<Type>(
            assembly.GetExportedTypes()
                .Where(type => typeof(IPlugin).IsAssignableFrom(type) && !typeof(IUiPlugin).IsAssignableFrom(type)
                               && !type.IsAbstract && !type.IsInterface));

        // Zero or several candidate types give null without any trace output; exactly one is
        // instantiated.
        return pluginTypes.Count == 1 ? CreatePlugin(pluginTypes[0], assembly.FullName!) : null;
    }

    /// <summary>
    /// Loads the plugins. Should be called once in the constructor so that <see cref="LoadedPlugins" /> are available.
    /// </summary>
    private void LoadPlugins()
    {
        // Folders are processed independently: the UI/model decision below is made per folder,
        // while the duplicate UI identifier check spans all folders.
        foreach (string pluginFolderPath in this.pluginFolderPaths)
        {
            // A folder that holds a UI plugin is served by it (it wraps its model plugin); a folder
            // with only a model plugin contributes that one.
            var modelPluginsInFolder = new Dictionary<Assembly, IPlugin>();
            // Set once any DLL in the folder yields a UI plugin, even one that is then rejected as
            // a duplicate.
            var folderHasUiPlugin = false;
            // Only DLLs directly in the plugin folder are considered, not those in its subfolders.
            var assembliesInFolder = Directory.GetFiles(
                pluginFolderPath,
                "*.dll",
                SearchOption.TopDirectoryOnly);

            foreach (string assemblyInFolder in assembliesInFolder)
            {
                try
                {
                    var assembly = LoadPluginAssemblyWithLoadContext(assemblyInFolder);
                    // A model plugin is only searched for when the assembly has no usable UI
                    // plugin, so an assembly never contributes both kinds.
                    var uiPluginFromAssembly = FindAndCreateUiPlugin(assembly);

                    if (uiPluginFromAssembly == null)
                    {
                        var pluginFromAssembly = FindAndCreatePlugin(assembly);

                        if (pluginFromAssembly != null)
                        {
                            modelPluginsInFolder.Add(assembly, pluginFromAssembly);
                        }
                    }
                    else
                    {
                        // Set before the duplicate check, so a folder whose only UI plugin is
                        // rejected still discards its model plugins.
                        folderHasUiPlugin = true;

                        // Identifiers are compared against all UI plugins accepted so far, from
                        // earlier folders and earlier DLLs in this folder, so the first one loaded
                        // wins.
                        if (this.loadedUiPlugins
                            .Any(x => x.Value.Identifier == uiPluginFromAssembly.Identifier))
                        {
                            MessageBox.Show(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    ExceptionMessages.PluginIdAlreadyLoaded,
                                    assemblyInFolder,
                                    uiPluginFromAssembly.Identifier),
                                ExceptionMessages.Error,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                            // The duplicate is neither stored nor initialized; loading continues
                            // with the next DLL.
                            continue;
                        }

                        // Stored before Initialize runs; an exception from Initialize or
                        // RetrieveSettings is not caught here and escapes the constructor.
                        this.loadedUiPlugins.Add(assembly, uiPluginFromAssembly);
                        uiPluginFromAssembly.Initialize();

                        var settings = uiPluginFromAssembly.RetrieveSettings();

                        if (settings != null)
                        {
                            this.pluginSettings.Add(settings);
                        }
                    }
                }
                catch (FileLoadException e)
                {
                    // Without a FileName the failure is swallowed with no message.
                    if (e.FileName != null)
                    {
                        // Keeps only the simple name before the first comma, e.g. "Foo.Bar,
                        // Culture=neutral" becomes "Foo.Bar"; without a comma the whole string is
                        // used.
                        var commaIndex = e.FileName.IndexOf(",", StringComparison.OrdinalIgnoreCase);
                        var assemblyName = commaIndex < 0
                            ? e.FileName
                            : e.FileName.Substring(0, commaIndex);
                        MessageBox.Show(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                EditorText.DllCouldntBeLoaded,
                                assemblyName),
                            EditorText.Error,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                catch (TypeLoadException)
                {
                    // Unlike the FileLoadException case, the message shows the full path of the
                    // DLL being loaded.
                    MessageBox.Show(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            EditorText.DllCouldntBeLoaded,
                            assemblyInFolder),
                        EditorText.Error,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

            // Deferred until every DLL in the folder is examined so that DLL order does not
            // matter: a UI plugin found later still suppresses model plugins found earlier.
            foreach (var (assembly, plugin) in modelPluginsInFolder)
            {
                if (folderHasUiPlugin)
                {
                    // Model plugins shadowed by a UI plugin are disposed without ever being
                    // initialized or registered.
                    plugin.Dispose();
                    continue;
                }

                // Model plugins are registered without any identifier duplicate check, unlike UI
                // plugins.
                this.loadedPlugins.Add(assembly, plugin);
                plugin.Initialize();

                var settings = plugin.RetrieveSettings();

                if (settings != null)
                {
                    this.pluginSettings.Add(settings);
                }
            }
        }
    }

    /// <summary>
    /// Asks each UI plugin for its provider and drops nulls; model-only plugins are not asked.
    /// </summary>
    private IReadOnlyCollection<ITestStepTypeUiProvider> CreateTestStepTypeUiProvidersFromPlugins()
    {
        var testStepTypeUiProviders = new List<ITestStepTypeUiProvider>(
            this.loadedUiPlugins.Values
                .Select(uiPlugin => new
                {
                    uiPlugin,
                    currentTestStepTypeProvider = uiPlugin.GetTestStepTypeUiProvider(),
                })
                .Where(a => a.currentTestStepTypeProvider != null)
                .Select(a => a.currentTestStepTypeProvider!));
        return testStepTypeUiProviders.AsReadOnly();
    }

    private IReadOnlyCollection<ITestStepTypeProvider> CreateTestStepTypeProvidersFromPlugins()
    {
        // Lazy query over model-only plugins; it is evaluated by AddRange below.
        var testStepTypeProviders = this.loadedPlugins.Values
            .Select(plugin => new
            {
                plugin,
                currentTestStepTypeProvider = plugin.GetTestStepTypeProvider(),
            })
            .Where(a => a.currentTestStepTypeProvider != null)
            .Select(a => a.currentTestStepTypeProvider!);

        // Builds a second set of UI providers by calling GetTestStepTypeUiProvider on each UI
        // plugin again. These come first in the list, followed by the model plugins' providers.
        var testStepTypeProvidersForSerializerKnownTypes =
            new List<ITestStepTypeProvider>(this.CreateTestStepTypeUiProvidersFromPlugins());
        testStepTypeProvidersForSerializerKnownTypes.AddRange(testStepTypeProviders);

        return testStepTypeProvidersForSerializerKnownTypes.AsReadOnly();
    }

    /// <summary>
    /// Reads LoadedPlugins, so UI plugins are asked first and model-only plugins after them; null
    /// providers are skipped.
    /// </summary>
    private IReadOnlyCollection<IHardwareTypeProvider> CreateHardwareTypeProvidersFromPlugin()
    {
        var hardwareTypeProviderFromPlugin = new List<IHardwareTypeProvider>(
            this.LoadedPlugins
                .Select(plugin => new
                {
                    plugin,
                    currentHardwareTypeProvider = plugin.GetHardwareTypeProvider(),
                })
                .Where(a => a.currentHardwareTypeProvider != null)
                .Select(a => a.currentHardwareTypeProvider!));

        return hardwareTypeProviderFromPlugin.AsReadOnly();
    }

    /// <summary>
    /// Same order and null filtering as the hardware providers, but for additional data contract
    /// types.
    /// </summary>
    private IReadOnlyCollection<IAdditionalDataContractTypeProvider> CreateAdditionalTypeProvidersFromPlugin()
    {
        var additionalTypeProvidersFromPlugin = new List<IAdditionalDataContractTypeProvider>(
            this.LoadedPlugins
                .Select(plugin => new
                {
                    plugin,
                    currentAdditionalTypeProvider = plugin.GetAdditionalDataContractTypeProvider(),
                })
                .Where(a => a.currentAdditionalTypeProvider != null)
                .Select(a => a.currentAdditionalTypeProvider!));

        return additionalTypeProvidersFromPlugin.AsReadOnly();
    }

    /// <inheritdoc />
    public IReadOnlyList<IPluginSettings> GetPluginSettings()
    {
        // Read-only view over the settings list, which is only appended to during construction.
        return this.pluginSettings.AsReadOnly();
    }

    /// <inheritdoc />
    public IPlugin GetPluginFromLoadedAssembly(Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        // UI plugins are checked before model plugins. An assembly whose model plugin was
        // discarded because its folder had a UI plugin is in neither dictionary and raises
        // ArgumentException.
        if (this.loadedUiPlugins.TryGetValue(assembly, out var uiPlugin))
        {
            return uiPlugin;
        }

        if (this.loadedPlugins.TryGetValue(assembly, out IPlugin? plugin))
        {
            return plugin;
        }

        throw new ArgumentException(ExceptionMessages.AssemblyNotLoaded, nameof(assembly));
    }

    /// <inheritdoc />
    public IUiPlugin GetUiPluginFromLoadedAssembly(Assembly assembly)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        // Only UI plugins are searched; an assembly holding a model-only plugin raises
        // ArgumentException.
        if (this.loadedUiPlugins.TryGetValue(assembly, out var uiPlugin))
        {
            return uiPlugin;
        }

        throw new ArgumentException(ExceptionMessages.AssemblyNotLoaded, nameof(assembly));
    }

    /// <inheritdoc />
    public IHardwareTypeProvider GetHardwareTypeProvider()
    {
        // A new composite is built on each call, with the core hardware provider first and the
        // plugin providers after it in load order.
        var hardwareTypeProviders = new List<IHardwareTypeProvider>
        {
            this.CoreHardwareTypeProvider,
        };

        hardwareTypeProviders.AddRange(this.HardwareTypeProvidersFromPlugin);
        return new ComposedHardwareTypeProvider(hardwareTypeProviders);
    }

    /// <inheritdoc />
    public ITestStepTypeUiProvider GetTestStepTypeUiProvider()
    {
        // The core UI provider goes first, followed by the UI plugins' providers captured in the
        // constructor.
        var testStepTypeUiProviders = new List<ITestStepTypeUiProvider>
        {
            this.CoreTestStepTypeUiProvider,
        };

        testStepTypeUiProviders.AddRange(this.testStepTypeUiProvidersFromPlugin);
        return new ComposedTestStepTypeUiProvider(testStepTypeUiProviders);
    }

    /// <inheritdoc />
    public ITestStepTypeProvider GetTestStepTypeProvider()
    {
        // The core UI provider is placed first here as a plain test step type provider.
        // TestStepTypeProvidersFromPlugin then adds UI plugin providers before model plugin
        // providers.
        var testStepTypeProviders = new List<ITestStepTypeProvider>
        {
            this.CoreTestStepTypeUiProvider,
        };

        testStepTypeProviders.AddRange(this.TestStepTypeProvidersFromPlugin);
        return new ComposedTestStepTypeProvider(testStepTypeProviders);
    }

    /// <inheritdoc />
    public IDetailedResultsGuidResolver GetResultsGuidResolver()
    {
        // The core resolver is always first; only UI plugins are asked for resolvers, and null
        // results are skipped.
        var resolver = new List<IDetailedResultsGuidResolver>
        {
            new CoreDetailedResultsGuidResolver(),
        };

        var resultsGuidResolver = this.LoadedUiPlugins
            .Select(plugin => new
            {
                plugin,
                detailedResultsGuidResolver = plugin.GetResultsGuidResolver(),
            })
            .Where(a => a.detailedResultsGuidResolver != null)
            .Select(a => a.detailedResultsGuidResolver!);

        resolver.AddRange(resultsGuidResolver);
        return new ComposedDetailedResultsGuidResolver(resolver);
    }

    /// <inheritdoc />
    public ICustomSerializationSurrogateProvider? GetSerializationSurrogateProvider(
        ICustomSerializationSurrogateProvider? additionalSurrogates)
    {
        // A non-null additionalSurrogates replaces the PrimitiveSurrogateProvider as the first
        // link; the primitive provider is only used when null is passed. The method always returns
        // a chain, never null.
        var serializationSurrogateProviders = new List<ICustomSerializationSurrogateProvider?>
        {
            additionalSurrogates ?? new PrimitiveSurrogateProvider(),
        };

        // Every loaded plugin, UI first and then model-only, may add a surrogate provider; nulls
        // are dropped.
        var surrogateProviders = this.LoadedPlugins
            .Select(plugin => new
            {
                plugin,
                pluginProvider = plugin.GetSerializationSurrogateProvider(),
            })
            .Where(a => a.pluginProvider != null)
            .Select(a => a.pluginProvider!);

        serializationSurrogateProviders.AddRange(surrogateProviders);
        return new SurrogateProviderChain(serializationSurrogateProviders);
    }

    /// <inheritdoc />
    public IMenuProvider GetMenuProvider()
    {
        // The core menu provider scans the assembly that defines TestStep; UI plugin menu
        // providers follow, with nulls removed.
        var menuProviders = new List<IMenuProvider>
        {
            new SingleAssemblyMenuProvider(typeof(TestStep).Assembly),
        };


        menuProviders.AddRange(this.LoadedUiPlugins.Select(plugin => plugin.GetMenuProvider())
            .Where(provider => provider != null));
        return new ComposedMenuProvider(menuProviders);
    }

    /// <inheritdoc />
    public IPropertyEditorProvider GetPropertyEditorProvider()
    {
        // The core property editor provider scans this UI assembly; UI plugin providers follow,
        // with nulls removed.
        var propertyEditorProviders = new List<IPropertyEditorProvider>
        {
            new SingleAssemblyPropertyEditorProvider(typeof(UiPluginLoader).Assembly),
        };

        propertyEditorProviders.AddRange(
            this.LoadedUiPlugins.Select(plugin => plugin.GetPropertyEditorProvider())
                .Where(provider => provider != null));
        return new ComposedPropertyEditorProvider(propertyEditorProviders);
    }

    /// <inheritdoc />
    public void ChangeLanguage(CultureInfo culture)
    {
        // Collects display names of UI plugins that throw NotImplementedException, so one warning
        // can list them all. Any other exception stops the loop and propagates.
        var notSupportedPlugins = new List<string>();

        // Only UI plugins are notified; model-only plugins never receive the culture change.
        foreach (var uiPlugin in this.LoadedUiPlugins)
        {
            try
            {
                uiPlugin.ChangeLanguage(culture);
            }
            catch (NotImplementedException)
            {
                notSupportedPlugins.Add(uiPlugin.DisplayName);
            }
        }

        // No dialog appears when every UI plugin accepted the change, e.g. with zero plugins
        // loaded.
        if (notSupportedPlugins.Count > 0)
        {
            MessageBox.Show(
                string.Format(
                    CultureInfo.InvariantCulture,
                    EditorText.LanguageChangeNotPossible,
                    string.Join(Environment.NewLine, notSupportedPlugins)),
                EditorText.LanguageChangeNotPossibleTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }
    }
}
