using System;
using System.Diagnostics;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools
{
    /// <summary>
    /// The default <see cref="ITableCell"/>.
    /// </summary>
    [DebuggerDisplay(@"""{Text}"" ({RowIndex}; {ColumnIndex})")]
    public sealed class DefaultTableCell : ITableCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultTableCell"/> class.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="rowIndex"/> or <paramref name="columnIndex"/> is less than zero.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="text"/> is null.</exception>
        public DefaultTableCell(int rowIndex, int columnIndex, string text)
        {
            // Only lower bounds are checked; there is no upper limit on row or column.
            if (rowIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(rowIndex), rowIndex, ExceptionMessages.IndexLessThanZero);
            }

            if (columnIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(columnIndex), columnIndex, ExceptionMessages.IndexLessThanZero);
            }

            // An empty string is accepted; only null is rejected.
            this.Text = text ?? throw new ArgumentNullException(nameof(text));
            // Row and column spans are fixed at 1, so each cell covers exactly its own row and
            // column.
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
        }

        /// <summary>
        /// The row index of the cell.
        /// </summary>
        public int RowIndex { get; }

        /// <summary>
        /// The column index of the cell.
        /// </summary>
        public int ColumnIndex { get; }

        /// <summary>
        /// The amount of columns supported.
        /// </summary>
        public int ColumnSpan => 1;

        /// <summary>
        /// The amount of rows supported.
        /// </summary>
        public int RowSpan => 1;

        /// <summary>
        /// The display text for the cell.
        /// </summary>
        public string Text { get; }
    }
}
