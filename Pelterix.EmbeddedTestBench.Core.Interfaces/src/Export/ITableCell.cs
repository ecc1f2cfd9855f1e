/*
 * One table cell with its position, row and column span, and text.
 */
namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface ITableCell
{
    int RowIndex { get; }
    int ColumnIndex { get; }
    int ColumnSpan { get; }
    int RowSpan { get; }
    string Text { get; }
}
