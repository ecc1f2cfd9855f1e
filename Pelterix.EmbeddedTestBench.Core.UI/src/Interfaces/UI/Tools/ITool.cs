namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tools;

/// <summary>
/// A tool a UI plugin offers beside its test steps.
/// </summary>
public interface ITool
{
}
