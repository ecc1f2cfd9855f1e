using Pelterix.EmbeddedTestBench.Core.Interfaces;
using System;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Metadata
{
    /// <summary>
    /// Provides access to the hardware types of the <see cref="KeySightUiPlugin"/>.
    /// </summary>
    /// <seealso cref="Model.HardwareTypes.Metadata.KeySightHardwareTypeProvider"/>.
    internal sealed class KeySightHardwareTypeUiProvider : Model.HardwareTypes.Metadata.KeySightHardwareTypeProvider
    {
        /// <summary>
        /// Captured once for the type. It is this UI assembly, so the lookup yields the plug-in
        /// that loaded it rather than the model assembly.
        /// </summary>
        private static readonly Assembly keySightUiAssembly = Assembly.GetExecutingAssembly();

        /// <inheritdoc/>
        public override IPlugin SourcePlugin(IPluginResolver pluginResolver)
        {
            if (pluginResolver is null)
                throw new ArgumentNullException(nameof(pluginResolver));

            // Resolution is by assembly, so this class must stay in the UI assembly.
            return pluginResolver.GetPluginFromLoadedAssembly(keySightUiAssembly);
        }
    }
}
