/*
 * Holds one discovered Python installation as an immutable record. The constructor rejects a
 * missing sysVersion, displayName or installPath, and a blank displayName or installPath, while
 * environmentVersion and executableArguments may be null.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

/// <summary>
/// Class which stores informations about the python installation.
/// </summary>
internal sealed class PythonInformation : IPythonInformation
{
    public PythonInformation(Version? environmentVersion, Version sysVersion, string displayName, string installPath, string? executableArguments)
    {
        // The null checks come first, so null yields ArgumentNullException; only non-null values
        // reach the whitespace checks, where "" or "  " yields ArgumentException.
        if (sysVersion == null)
        {
            throw new ArgumentNullException(nameof(sysVersion));
        }

        if (displayName == null)
        {
            throw new ArgumentNullException(nameof(displayName));
        }

        if (installPath == null)
        {
            throw new ArgumentNullException(nameof(installPath));
        }

        if (string.IsNullOrWhiteSpace(displayName))
        {
            throw new ArgumentException(Resources.StringLUT.StringIsEmptyOrContainsOnlyWhiteSpace, nameof(displayName));
        }

        if (string.IsNullOrWhiteSpace(installPath))
        {
            throw new ArgumentException(Resources.StringLUT.StringIsEmptyOrContainsOnlyWhiteSpace, nameof(installPath));
        }

        // EnvironmentVersion stays null for PythonCore registry entries, which carry only a sys
        // version.
        this.EnvironmentVersion = environmentVersion;
        this.SysVersion = sysVersion;
        this.DisplayName = displayName;
        this.InstallPath = installPath;
        this.ExecutableArguments = executableArguments;
    }

    /// <inheritdoc/>
    public Version? EnvironmentVersion { get; }

    /// <inheritdoc/>
    public Version SysVersion { get; }

    /// <inheritdoc/>
    public string DisplayName { get; }

    /// <inheritdoc/>
    public string InstallPath { get; }

    /// <inheritdoc/>
    public string? ExecutableArguments { get; }
}
