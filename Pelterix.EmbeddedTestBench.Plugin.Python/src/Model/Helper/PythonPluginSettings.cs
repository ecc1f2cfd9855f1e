namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

/// <summary>
/// Plugin Settings of the python plugin.
/// </summary>
internal sealed class PythonPluginSettings : IPythonPluginSettings
{
    /// <inheritdoc/>
    public Version? PythonVersion { get; set; }

    /// <inheritdoc/>
    public bool ShowTerminal => false;

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonPluginSettings"/> class.
    /// </summary>
    public PythonPluginSettings()
    {
        this.PythonVersion = null;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonPluginSettings"/> class.
    /// </summary>
    /// <param name="pythonVersion">Environment version of python installation.</param>
    public PythonPluginSettings(Version? pythonVersion)
    {
        // This constructor rejects null even though the parameter is nullable; use the
        // parameterless constructor for "no version".
        this.PythonVersion = pythonVersion ?? throw new ArgumentNullException(nameof(pythonVersion));
    }

    /// <inheritdoc/>
    public void Save()
    {
    }
}
