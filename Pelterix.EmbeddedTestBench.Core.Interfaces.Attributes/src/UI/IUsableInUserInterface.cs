namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.UI;



/// <summary>
/// Interface for a <see cref="UsableInUserInterfaceAttribute"/>. Do not implement! Use <see cref="UsableInUserInterfaceAttribute"/> instead.
/// </summary>
public interface IUsableInUserInterface
{
    #region Properties

    /// <summary>
    /// Marks the decorated test step usable in all EDITORS and not in the TestRunner.
    /// </summary>
    public bool ClientUsage { get; }

    /// <summary>
    /// Marks the decorated test step usable in the Test Runner and not in any EDITORS.
    /// </summary>
    public bool TestRunnerUsage { get; }

    #endregion
}
