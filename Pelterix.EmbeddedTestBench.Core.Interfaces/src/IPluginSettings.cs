/*
 * Settings object of a plugin that can persist itself through Save.
 */
namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface IPluginSettings
{
    void Save();
}
