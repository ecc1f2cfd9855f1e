// Stand-in for the FastReport report renderer: a data connection to an XML data file, optionally
// described by an XSD schema. A table is the set of elements with the table's name; each such
// element is one row, and its direct child elements are the row's columns.
using System.Xml.Linq;
using FastReport.Utils;

namespace FastReport.Data;

/// <summary>
/// Reads the rows of the report's tables from <see cref="XmlFile"/>. When <see cref="XsdFile"/> is
/// set, the schema decides which tables exist (an element declared in it), otherwise the data does
/// (an element of that name occurs in it).
/// </summary>
public class XmlDataConnection
{
    private static readonly XNamespace XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

    private XDocument? data;
    private HashSet<string>? declaredTables;

    public string XmlFile { get; set; } = string.Empty;

    public string XsdFile { get; set; } = string.Empty;

    /// <summary>
    /// Loads the data file and, if one is set, the schema. Called once per preparation, so changed
    /// file names are honoured.
    /// </summary>
    internal void Open()
    {
        data = XDocument.Load(XmlFile);
        declaredTables = null;
        if (!string.IsNullOrEmpty(XsdFile))
        {
            declaredTables = XDocument.Load(XsdFile)
                .Descendants(XmlSchemaNamespace + "element")
                .Select(e => (string?)e.Attribute("name"))
                .OfType<string>()
                .ToHashSet(StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// Returns the rows of a table found below <paramref name="context"/> (null: the whole data).
    /// </summary>
    /// <exception cref="DataTableException">The table is not in the schema or the data.</exception>
    internal IEnumerable<XElement> GetRows(string tableName, XElement? context)
    {
        var exists = declaredTables != null
            ? declaredTables.Contains(tableName)
            : data!.Descendants().Any(e => e.Name.LocalName == tableName);
        if (!exists)
        {
            throw new DataTableException($"The data table \"{tableName}\" is not in the data source \"{(declaredTables != null ? XsdFile : XmlFile)}\".");
        }

        IEnumerable<XElement> candidates = context != null ? context.Descendants() : data!.Descendants();
        return candidates.Where(e => e.Name.LocalName == tableName);
    }
}
