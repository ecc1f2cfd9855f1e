using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.Helper
{
    /// <summary>
    /// Defines the plugin settings of the sample plugin.
    /// </summary>
    internal sealed class SamplePluginSettings : ISamplePluginPluginSettings
    {
        /// <inheritdoc/>
        public bool SamplePluginSettingBool { get; set; }

        /// <inheritdoc/>
        public int SamplePluginSettingNumber { get; set; } = -1;

        /// <inheritdoc/>
        public string SamplePluginSettingString { get; set; } = string.Empty;

        /// <summary>
        /// Called to save the settings.
        /// </summary>
        public void Save()
        {
        }
    }
}
