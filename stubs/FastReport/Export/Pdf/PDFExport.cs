// Stand-in for the FastReport report renderer: the PDF export. It writes the prepared pages as a
// small PDF 1.4 file (uncompressed content streams, the standard Helvetica fonts in WinAnsi
// encoding, one page object per prepared page, a cross-reference table with exact offsets).
using System.Globalization;
using System.Text;

namespace FastReport.Export.Pdf;

/// <summary>
/// Exports a prepared report as PDF.
/// </summary>
public class PDFExport : ExportBase
{
    private static readonly Encoding WinAnsi = CodePagesEncodingProvider.Instance.GetEncoding(1252, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback)!;

    internal override void Write(Report report, Stream stream)
    {
        var pages = report.PreparedPages;
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{6 + (2 * i)} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>",
            $"<< /Title {PdfString(report.Title)} /Producer (FastReport stand-in) >>",
        };
        for (var i = 0; i < pages.Count; i++)
        {
            objects.Add(FormattableString.Invariant(
                $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {Report.PageWidth} {Report.PageHeight}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {7 + (2 * i)} 0 R >>"));
            var content = new StringBuilder();
            foreach (var text in pages[i])
            {
                content.Append(CultureInfo.InvariantCulture,
                    $"BT /{(text.Bold ? "F2" : "F1")} {text.Size:0.##} Tf {text.X:0.##} {text.Y:0.##} Td {PdfString(text.Text)} Tj ET\n");
            }

            // The content is plain ASCII (see PdfString), so its length in bytes is its length in characters.
            objects.Add($"<< /Length {content.Length} >>\nstream\n{content}endstream");
        }

        // Everything written is ASCII apart from the binary marker comment in the header.
        using var pdf = new MemoryStream();
        void Append(string text) => pdf.Write(Encoding.ASCII.GetBytes(text));
        Append("%PDF-1.4\n");
        pdf.Write([(byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n']);
        var offsets = new List<long>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Position);
            Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }

        var xref = pdf.Position;
        var table = new StringBuilder();
        table.Append(CultureInfo.InvariantCulture, $"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
        {
            table.Append(CultureInfo.InvariantCulture, $"{offset:D10} 00000 n \n");
        }

        table.Append(CultureInfo.InvariantCulture, $"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R /Info 5 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        Append(table.ToString());
        pdf.Position = 0;
        pdf.CopyTo(stream);
        stream.Flush();
    }

    /// <summary>
    /// A PDF literal string in WinAnsi encoding: backslash and parentheses are escaped, bytes
    /// outside printable ASCII are written as octal escapes, characters WinAnsi lacks become "?".
    /// </summary>
    private static string PdfString(string text)
    {
        var result = new StringBuilder("(");
        foreach (var b in WinAnsi.GetBytes(text))
        {
            if (b is (byte)'\\' or (byte)'(' or (byte)')')
            {
                result.Append('\\').Append((char)b);
            }
            else if (b is >= 32 and < 127)
            {
                result.Append((char)b);
            }
            else
            {
                result.Append('\\').Append(Convert.ToString(b, 8).PadLeft(3, '0'));
            }
        }

        return result.Append(')').ToString();
    }
}
