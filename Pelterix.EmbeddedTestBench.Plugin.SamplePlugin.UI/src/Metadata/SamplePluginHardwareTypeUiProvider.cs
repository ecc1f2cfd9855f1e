using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Metadata;

/// <summary>
/// The hardware types of the sample plugin as the <see cref="SamplePluginUiPlugin" /> provides them.
/// </summary>
internal sealed class SamplePluginHardwareTypeUiProvider : SamplePluginHardwareTypeProvider
{
    /// <summary>
    /// The UI assembly: the UI plugin loader knows the plugin by it, not by the model assembly.
    /// </summary>
    private static readonly Assembly uiAssembly = Assembly.GetExecutingAssembly();

    /// <inheritdoc />
    public override IPlugin? SourcePlugin(IPluginResolver pluginResolver)
    {
        ArgumentNullException.ThrowIfNull(pluginResolver);
        return pluginResolver.GetPluginFromLoadedAssembly(uiAssembly);
    }
}
