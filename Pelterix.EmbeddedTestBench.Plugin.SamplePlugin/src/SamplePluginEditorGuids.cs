namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin;

/// <summary>
/// Braced GUID strings identifying the extension's custom editors, one per editor.
/// </summary>
public static class SamplePluginEditorGuids
{
    public const string CustomStringEditor = "{f2fac621-c855-4d1f-957f-5b69c01e7382}";

    public const string SimpleStringResultEditor = "{5929f73b-bfc9-4d70-9fdf-b3dc71b097db}";
}
