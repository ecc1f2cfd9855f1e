using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;

namespace Pelterix.EmbeddedTestBench.Core
{
    /// <summary>
    /// Provides a <see cref="ILoadedPluginsManager"/>.
    /// </summary>
    public static class PluginManagerProvider
    {
        /// <summary>
        /// Gets the <see cref="ILoadedPluginsManager"/>.
        /// </summary>
        public static ILoadedPluginsManager GetPluginsManager() => PluginLoaderProvider.GetPluginLoader();
    }
}
