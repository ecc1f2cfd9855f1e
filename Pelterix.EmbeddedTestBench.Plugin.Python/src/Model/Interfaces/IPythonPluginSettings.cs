namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces
{
    using Core.Interfaces;

    /// <summary>
    /// Settings for the Plugin
    /// </summary>
    public interface IPythonPluginSettings : IPluginSettings
    {
        /// <summary>
        /// Gets python version will be used to execute test scripts
        /// </summary>
        Version? PythonVersion { get; }

        /// <summary>
        /// Gets a value indicating whether [the show terminal] is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [the show terminal]; otherwise, <c>false</c>.
        /// </value>
        bool ShowTerminal { get; }
    }
}
