namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    /// <summary>
    /// Lookup keys for export parameters; changing a string breaks any lookup still using the old
    /// key.
    /// </summary>
    public static class ExportParameterKey
    {
        public static readonly string ExportFilePath = "ExportFilePath";
        public static readonly string ExportFileName = "ExportFileName";
        public static readonly string FastReportTemplatePath = "FastReportTemplatePath";
        public static readonly string XmlFileName = "XmlFileName";
        public static readonly string XsdFileName = "XsdFileName";
        public static readonly string CreateXsdFile = "CreateXsdFile";
    }
}
