namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces
{
    /// <summary>
    /// Provides information about a single python Environment
    /// </summary>
    public interface IPythonInformation
    {
        /// <summary>
        /// Gets the python version from the environment. Can be null，if not found by getter
        /// </summary>
        public Version? EnvironmentVersion { get; }

        /// <summary>
        /// Gets the python version the instance is running
        /// </summary>
        public Version? SysVersion { get; }

        /// <summary>
        /// The proposed name to use in the UI
        /// </summary>
        public string? DisplayName { get; }

        /// <summary>
        /// The install path of the environment you can use to start the actual python
        /// </summary>
        public string? InstallPath { get; }

        /// <summary>
        /// Gets the exact arguments the installPath
        /// </summary>
        public string? ExecutableArguments { get; }
    }
}
