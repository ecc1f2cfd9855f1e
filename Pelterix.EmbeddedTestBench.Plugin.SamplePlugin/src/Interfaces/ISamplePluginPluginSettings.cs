using Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;

/// <summary>
/// Read-only settings view; the command-line argument writes values through SamplePluginSettings
/// instead.
/// </summary>
public interface ISamplePluginPluginSettings : IPluginSettings
{
    int SamplePluginSettingNumber { get; }

    bool SamplePluginSettingBool { get; }

    string SamplePluginSettingString { get; }
}
