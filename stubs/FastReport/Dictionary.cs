// Stand-in for the FastReport report renderer: the report's data dictionary, which holds the data
// connections read from the template's <Dictionary> element.
using FastReport.Data;

namespace FastReport;

/// <summary>
/// The data connections of a report, in template order. The tables are read from the first one.
/// </summary>
public class Dictionary
{
    public List<XmlDataConnection> Connections { get; } = new();
}
