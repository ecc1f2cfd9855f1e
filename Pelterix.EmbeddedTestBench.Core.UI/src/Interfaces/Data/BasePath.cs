namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Data;

/// <summary>
/// The folders below the user's documents where reports and their templates are kept by default.
/// </summary>
public sealed class BasePath
{
    private static readonly string root = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Pelterix", "EmbeddedTestBench");

    public static readonly BasePath REPORT_TESTPLAN_PDF = new(Path.Combine("Reports", "TestPlan"));

    public static readonly BasePath REPORT_TESTPLAN_TEMPLATE = new(Path.Combine("Templates", "TestPlan"));

    public static readonly BasePath REPORT_TESTPROJECT_PDF = new(Path.Combine("Reports", "TestProject"));

    public static readonly BasePath REPORT_TESTPROJECT_TEMPLATE = new(Path.Combine("Templates", "TestProject"));

    /// <summary>
    /// The rooted path of the folder.
    /// </summary>
    public string FullPath { get; }

    private BasePath(string relativePath)
    {
        FullPath = Path.Combine(root, relativePath);
    }
}
