using System;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools;

/// <summary>
/// Exposes the information about the version of this instance of ETB.
/// </summary>
public class VersionInfo
{
    /// <summary>
    /// Gets the current version.
    /// </summary>
    public static Version CurrentVersion { get; } = new("4.0.0");

    /// <summary>
    /// Checks wether the <paramref name="version"/> is supported by this instance of ETB and reports the error if not.
    /// </summary>
    /// <param name="errorReporter"><see cref="IErrorReporter"/> used to report an error if needed.</param>
    /// <param name="version">The version to check.</param>
    /// <returns><see langword="true"/> if the <paramref name="version"/> is supported, <see langword="false"/> otherwise.</returns>
    public static bool CheckProjectVersion(IErrorReporter errorReporter, Version version)
    {
        ArgumentNullException.ThrowIfNull(errorReporter);

        // Only the major number sets the lower bound: with 4.0.0 current, 4.2 and 4.0 pass while
        // 3.9 fails. A null version counts as too old.
        if (version == null || version.Major < CurrentVersion.Major)
        {
            errorReporter.ReportError(StringLUT.LoadProjectFailedMessageTooOld);
            return false;
        }

        // The upper bound compares the full version, so 4.0.1 or 4.1 is rejected as too new.
        if (version > CurrentVersion)
        {
            errorReporter.ReportError(StringLUT.LoadProjectFailedMessageTooNew);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks wether the <paramref name="version"/> of a test plan is supported by this instance of ETB and reports the error if not.
    /// </summary>
    /// <param name="errorReporter"><see cref="IErrorReporter"/> used to report an error if needed.</param>
    /// <param name="version">The version to check.</param>
    /// <returns><see langword="true"/> if the <paramref name="version"/> is supported, <see langword="false"/> otherwise.</returns>
    public static bool CheckTestPlanVersion(IErrorReporter errorReporter, Version version)
    {
        ArgumentNullException.ThrowIfNull(errorReporter);

        // Same rule as for projects; only the reported message differs.
        if (version == null || version.Major < CurrentVersion.Major)
        {
            errorReporter.ReportError(StringLUT.LoadPlanFailedMessageTooOld);
            return false;
        }

        if (version > CurrentVersion)
        {
            errorReporter.ReportError(StringLUT.LoadPlanFailedMessageTooNew);
            return false;
        }

        return true;
    }
}
