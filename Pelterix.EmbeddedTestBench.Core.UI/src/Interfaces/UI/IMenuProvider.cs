namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

/// <summary>
/// Gives the menu entries a plugin adds to the programs.
/// </summary>
public interface IMenuProvider
{
}
