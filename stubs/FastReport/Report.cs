// Stand-in for the FastReport report renderer: a report template (.frx) that is filled with rows
// from an XML data source, laid out on A4 pages and exported (see Export/Pdf/PDFExport).
//
// The .frx subset read by this stand-in (an XML file; other elements and attributes are ignored):
//
//   <Report Title="Report title">                       root; Title is printed at the top
//     <Dictionary>
//       <XmlDataConnection XmlFile="data.xml" XsdFile="data.xsd" />
//     </Dictionary>                                      one or more connections; the tables are
//                                                        read from the first; XmlFile/XsdFile are
//                                                        optional (callers usually set them)
//     <Table Name="Element" Caption="Heading">           a data table: every element named
//       <Column Name="Child" Caption="Header" />         "Element" in the data is one row; a column
//                                                        is the text of the row's direct child
//                                                        element "Child" (empty if it has none);
//                                                        a path "Child/Inner" reads further down
//       <Table Name="Inner" Caption="...">...</Table>    nested table: the "Inner" elements below
//     </Table>                                           the current row, printed after that row
//   </Report>
//
// Caption attributes are optional and default to the Name. A table that the data source does not
// have (see XmlDataConnection) makes Prepare throw FastReport.Utils.DataTableException.
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using FastReport.Data;
using FastReport.Export;
using FastReport.Utils;

namespace FastReport;

/// <summary>
/// A report loaded from a template. <see cref="Prepare"/> builds the pages from the data rows,
/// <see cref="SavePrepared"/> and <see cref="Export"/> write them.
/// </summary>
public class Report : IDisposable
{
    internal const float PageWidth = 595f;
    internal const float PageHeight = 842f;
    private const float Margin = 50f;
    private const float IndentStep = 15f;
    private const float TitleSize = 16f;
    private const float CaptionSize = 11f;
    private const float TextSize = 9f;

    private readonly List<TemplateTable> tables = new();
    private List<List<PreparedText>>? pages;
    private float y;

    /// <summary>
    /// The title printed at the top of the first page.
    /// </summary>
    internal string Title { get; private set; } = string.Empty;

    /// <summary>
    /// The pages built by the last <see cref="Prepare"/>.
    /// </summary>
    internal IReadOnlyList<IReadOnlyList<PreparedText>> PreparedPages => pages ?? throw new InvalidOperationException("The report is not prepared.");

    public Dictionary Dictionary { get; } = new();

    /// <summary>
    /// Loads a report template (see the file header for the subset read).
    /// </summary>
    public static Report FromFile(string fileName)
    {
        var root = XDocument.Load(fileName).Root!;
        var report = new Report { Title = (string?)root.Attribute("Title") ?? Path.GetFileNameWithoutExtension(fileName) };
        foreach (var connection in root.Elements("Dictionary").Elements("XmlDataConnection"))
        {
            report.Dictionary.Connections.Add(new XmlDataConnection
            {
                XmlFile = (string?)connection.Attribute("XmlFile") ?? string.Empty,
                XsdFile = (string?)connection.Attribute("XsdFile") ?? string.Empty,
            });
        }

        report.tables.AddRange(root.Elements("Table").Select(TemplateTable.Read));
        return report;
    }

    /// <summary>
    /// Reads the data rows and lays them out on pages.
    /// </summary>
    /// <returns>true when the pages were built.</returns>
    /// <exception cref="DataTableException">A table of the template is not in the data source.</exception>
    public bool Prepare()
    {
        var connection = Dictionary.Connections.FirstOrDefault();
        if (tables.Count > 0 && connection == null)
        {
            throw new DataTableException($"The data table \"{tables[0].Name}\" has no data source.");
        }

        connection?.Open();
        pages = new List<List<PreparedText>>();
        NewPage();
        PlaceLine(TitleSize * 1.5f, (Margin, true, TitleSize, Title));
        foreach (var table in tables)
        {
            PlaceTable(connection!, table, null, 0);
        }

        return pages.Count > 0;
    }

    /// <summary>
    /// Writes the prepared pages as XML: one Page element per page with one Text element per text.
    /// </summary>
    public void SavePrepared(Stream stream)
    {
        var document = new XElement("PreparedReport",
            new XAttribute("Title", Title),
            PreparedPages.Select(page => new XElement("Page",
                page.Select(text => new XElement("Text",
                    new XAttribute("X", text.X.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Y", text.Y.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Size", text.Size.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Bold", text.Bold),
                    text.Text)))));
        using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false });
        document.WriteTo(writer);
    }

    /// <summary>
    /// Writes the prepared report with the given export.
    /// </summary>
    public void Export(ExportBase export, Stream stream)
    {
        export.Write(this, stream);
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }

    private void PlaceTable(XmlDataConnection connection, TemplateTable table, XElement? context, int depth)
    {
        var rows = connection.GetRows(table.Name, context).ToList();
        var left = Margin + (depth * IndentStep);
        y -= TextSize / 2;
        PlaceLine(CaptionSize * 1.6f, (left, true, CaptionSize, table.Caption));
        if (table.Columns.Count == 0)
        {
            return;
        }

        PlaceRow(left, true, table.Columns.Select(c => c.Caption).ToList());
        foreach (var row in rows)
        {
            PlaceRow(left, false, table.Columns.Select(c => c.Name.Split('/').Aggregate((XElement?)row, (element, name) => element?.Element(name))?.Value ?? string.Empty).ToList());
            foreach (var inner in table.Tables)
            {
                PlaceTable(connection, inner, row, depth + 1);
            }
        }
    }

    /// <summary>
    /// Places one row: the cells share the width, each wraps in its column, and the row goes on as
    /// many lines as its longest cell needs (breaking to a new page between lines).
    /// </summary>
    private void PlaceRow(float left, bool bold, IReadOnlyList<string> cells)
    {
        var columnWidth = (PageWidth - Margin - left) / cells.Count;
        var capacity = Math.Max(1, (int)((columnWidth - 6f) / (TextSize * 0.55f)));
        var wrapped = cells.Select(cell => Wrap(cell, capacity)).ToList();
        var lineCount = Math.Max(1, wrapped.Max(lines => lines.Count));
        for (var line = 0; line < lineCount; line++)
        {
            PlaceLine(TextSize * 1.35f,
                wrapped.Select((lines, column) => (left + (column * columnWidth), bold, TextSize, line < lines.Count ? lines[line] : string.Empty))
                       .Where(text => text.Item4.Length > 0)
                       .ToArray());
        }
    }

    private void PlaceLine(float lineHeight, params (float X, bool Bold, float Size, string Text)[] texts)
    {
        if (y - lineHeight < Margin)
        {
            NewPage();
        }

        y -= lineHeight;
        pages![^1].AddRange(texts.Select(t => new PreparedText(t.Bold, t.Size, t.X, y, t.Text)));
    }

    private void NewPage()
    {
        pages!.Add(new List<PreparedText>());
        y = PageHeight - Margin;
    }

    /// <summary>
    /// Splits a text into lines of at most <paramref name="capacity"/> characters at spaces (words
    /// that are longer are cut); line breaks in the text are kept, other control characters become
    /// spaces.
    /// </summary>
    private static List<string> Wrap(string text, int capacity)
    {
        var lines = new List<string>();
        foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
        {
            var line = string.Empty;
            foreach (var word in new string(paragraph.Select(c => char.IsControl(c) ? ' ' : c).ToArray())
                         .Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var rest = word;
                while (rest.Length > 0)
                {
                    var joined = line.Length == 0 ? rest : line + " " + rest;
                    if (joined.Length <= capacity)
                    {
                        line = joined;
                        rest = string.Empty;
                    }
                    else if (line.Length > 0)
                    {
                        lines.Add(line);
                        line = string.Empty;
                    }
                    else
                    {
                        lines.Add(rest[..capacity]);
                        rest = rest[capacity..];
                    }
                }
            }

            lines.Add(line);
        }

        // Trailing empty lines add nothing to a cell.
        while (lines.Count > 0 && lines[^1].Length == 0)
        {
            lines.RemoveAt(lines.Count - 1);
        }

        return lines;
    }

    /// <summary>
    /// A table of the template with its columns and nested tables.
    /// </summary>
    private sealed record TemplateTable(string Name, string Caption, List<(string Name, string Caption)> Columns, List<TemplateTable> Tables)
    {
        public static TemplateTable Read(XElement element)
        {
            var name = (string?)element.Attribute("Name") ?? string.Empty;
            return new TemplateTable(
                name,
                (string?)element.Attribute("Caption") ?? name,
                element.Elements("Column")
                       .Select(c => ((string?)c.Attribute("Name") ?? string.Empty, (string?)c.Attribute("Caption") ?? (string?)c.Attribute("Name") ?? string.Empty))
                       .ToList(),
                element.Elements("Table").Select(Read).ToList());
        }
    }
}

/// <summary>
/// One text placed on a prepared page; X and Y are the baseline start in points from the lower left.
/// </summary>
internal sealed record PreparedText(bool Bold, float Size, float X, float Y, string Text);
