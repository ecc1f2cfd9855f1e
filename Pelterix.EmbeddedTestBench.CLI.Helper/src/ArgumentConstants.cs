/*
 * Holds the long option names and short aliases for the command line interface, pairing each long
 * name with its alias where one exists.
 */
namespace Pelterix.EmbeddedTestBench.CLI.Helper;

/// <summary>
/// Constants for the argument names of the command line interface.
/// </summary>
internal static class ArgumentConstants
{
    public const string TestPlanArgumentName = "--TestPlan";
    public const string TestPlanArgumentAliasName = "-t";

    public const string TemplateFileNameArgumentName = "--FastReportTemplate";
    public const string TemplateFileNameArgumentAliasName = "-frt";

    public const string LanguageArgumentName = "--Language";
    public const string LanguageArgumentAliasName = "-lang";

    public const string OutputFolderArgumentName = "--OutputFolder";
    public const string OutputFolderArgumentAliasName = "-o";

    /// <summary>
    /// The export format option has no short alias, and neither has --version.
    /// </summary>
    public const string ExportOptionsArgumentName = "--ExportAs";

    public const string VersionArgumentName = "--version";

    /// <summary>
    /// Five spellings of the help switch, covering the single-dash, slash and double-dash forms.
    /// </summary>
    public const string HelpArgumentName1 = "-h"; 
    public const string HelpArgumentName2 = "/h"; 
    public const string HelpArgumentName3 = "--help";
    public const string HelpArgumentName4 = "-?";
    public const string HelpArgumentName5 = "/?";

    public const string JsonMapperFileArgumentName = "--JsonMapper";
    public const string JsonMapperFileArgumentAliasName = "-j";

    /// <summary>
    /// Here the alias comes before the long name, unlike the other pairs; the order has no effect
    /// on the values.
    /// </summary>
    public const string XsdFileNameArgumentAliasName = "-xsd";
    public const string XsdFileNameArgumentName = "--Xsd";
}
