/*
 * Finds the plugin that a loaded assembly belongs to.
 */
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface IPluginResolver
{
    IPlugin GetPluginFromLoadedAssembly(Assembly assembly);
}
