namespace Pelterix.EmbeddedTestBench.Core.UI.Plugin;

/// <summary>
/// Provides the <see cref="UiPluginLoader" /> of the running program.
/// </summary>
public static class UiPluginLoaderProvider
{
    /// <summary>
    /// The plugins are read once, on the first call.
    /// </summary>
    private static readonly Lazy<UiPluginLoader> uiPluginLoader = new(() =>
        new UiPluginLoader(Path.Combine(AppContext.BaseDirectory, "Plugins")));

    /// <summary>
    /// Gets the loader of the plugins in the folder "Plugins" beside the program; each first-level
    /// subfolder is one plugin.
    /// </summary>
    internal static UiPluginLoader GetUiPluginLoader() => uiPluginLoader.Value;
}
