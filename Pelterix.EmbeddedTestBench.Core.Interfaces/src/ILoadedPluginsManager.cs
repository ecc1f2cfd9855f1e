/*
 * Access point to the loaded plugins. It lists the plugins and their settings, and hands out
 * step-type, hardware-type and serialization-surrogate providers. The surrogate lookup also takes
 * an extra provider from the caller.
 */
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface ILoadedPluginsManager : IPluginResolver
{
    IEnumerable<IPlugin> LoadedPlugins { get; }
    IReadOnlyList<IPluginSettings> GetPluginSettings();
    ITestStepTypeProvider GetTestStepTypeProvider();
    IHardwareTypeProvider GetHardwareTypeProvider();
    ICustomSerializationSurrogateProvider GetSerializationSurrogateProvider(ICustomSerializationSurrogateProvider additionalSurrogates);
}
