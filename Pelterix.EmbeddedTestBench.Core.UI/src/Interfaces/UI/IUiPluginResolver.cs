using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

public interface IUiPluginResolver
{
    /// <summary>
    /// Finds the UI plugin that owns a loaded assembly.
    /// </summary>
    IUiPlugin GetUiPluginFromLoadedAssembly(Assembly assembly);
}
