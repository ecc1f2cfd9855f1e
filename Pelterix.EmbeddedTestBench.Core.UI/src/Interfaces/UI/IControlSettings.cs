namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

/// <summary>
/// The settings control of a plugin: it loads the plugin's settings, lets the user change them and
/// writes them back.
/// </summary>
public interface IControlSettings
{
    void Close();

    bool SupportsPluginSettings(IPluginSettings pluginSettings);

    void LoadFrom(IPluginSettings pluginSettings);

    void SaveSettings(IPluginSettings pluginSettings);
}
