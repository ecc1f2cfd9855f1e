/*
 * Lists the file extensions the core uses to recognise and name its files, each with its leading
 * dot.
 */
namespace Pelterix.EmbeddedTestBench.Core
{
  internal static class FileExtensions
  {
    public const string TestProject = ".etbprj";
    public const string TestPlan = ".etbtpl";
    public const string PdfFile = ".pdf";
    public const string FastReportTemplate = ".frx";
    public const string Xml = ".xml";
    public const string Xsd = ".xsd";
  }
}
