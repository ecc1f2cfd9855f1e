namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    /// <summary>
    /// Not marked [Flags]; TestProject is 0, so it is the default value.
    /// </summary>
    public enum ExportType
    {
        TestProject,
        TestPlan
    }
}
