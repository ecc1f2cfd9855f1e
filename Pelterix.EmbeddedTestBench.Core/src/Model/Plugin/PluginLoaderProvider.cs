namespace Pelterix.EmbeddedTestBench.Core.Model.Plugin;

/// <summary>
/// Gives the one <see cref="PluginLoader"/> of the process, which loads the plugins from the
/// folder "Plugins" beside the program on first use.
/// </summary>
internal static class PluginLoaderProvider
{
    private static readonly Lazy<PluginLoader> pluginLoader =
        new(() => new PluginLoader(Path.Combine(AppContext.BaseDirectory, "Plugins")));

    public static IInternalPluginLoader GetPluginLoader() => pluginLoader.Value;
}
