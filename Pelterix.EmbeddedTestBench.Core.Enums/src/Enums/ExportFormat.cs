namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    /// <summary>
    /// Not marked [Flags]: Xml is 0 and Pdf 1, one format per value.
    /// </summary>
    public enum ExportFormat
    {
        Xml,
        Pdf
    }
}
