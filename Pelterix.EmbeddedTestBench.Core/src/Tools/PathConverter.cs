using System;
using System.IO;

namespace Pelterix.EmbeddedTestBench.Core.Tools;

/// <summary>
/// A helper to handle path conversions.
/// </summary>
public static class PathConverter
{
    /// <summary>
    /// Gets or sets the absolute project path.
    /// </summary>
    public static string ProjectPath { get; set; }

    /// <summary>
    /// Gets the absolute path for the relative path.
    /// </summary>
    /// <param name="relativePath">The relative path.</param>
    /// <returns>The absolute path.</returns>
    public static string GetAbsolutePath(string relativePath)
    {
        // ProjectPath must be set. A rooted relativePath is returned as it is by Combine; ".." is
        // resolved, e.g. "C:\proj" + "..\data\a.csv" gives "C:\data\a.csv".
        return Path.GetFullPath(new Uri(Path.Combine(ProjectPath, relativePath)).LocalPath);
    }

    /// <summary>
    /// Gets the relative path for the absolute path.
    /// </summary>
    /// <param name="absolutePath">The absolute path.</param>
    /// <returns>The relative path.</returns>
    public static string GetRelativePath(string absolutePath)
    {
        // "C:\proj\data\a.csv" gives "data\a.csv"; a path on another drive comes back unchanged.
        return Path.GetRelativePath(ProjectPath, absolutePath);
    }
}
