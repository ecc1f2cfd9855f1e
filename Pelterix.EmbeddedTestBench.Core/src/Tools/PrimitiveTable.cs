using System;
using System.Collections.Generic;
using System.Diagnostics;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Core.Tools;

/// <summary>
/// The primitive implementation of a table.
/// </summary>
[DebuggerDisplay("Primitive Table with {" + nameof(TableCells) + ".Count} cells")]
public sealed class PrimitiveTable : ITable
{
    /// <inheritdoc />
    public IReadOnlyCollection<ITableCell> TableCells { get; }

    /// <summary>
    /// Creates a new table based on the table cells in <paramref name="tableCells"/>.
    /// </summary>
    /// <param name="tableCells">The table cells to use.</param>
    /// <exception cref="ArgumentNullException"> if <paramref name="tableCells"/> is <see langword="null"/>.</exception>
    public PrimitiveTable(IEnumerable<ITableCell> tableCells)
    {
        if (tableCells == null)
            throw new ArgumentNullException(nameof(tableCells));

        // The source is enumerated once and copied, so later changes to it do not reach the table.
        var internalList = new List<ITableCell>(tableCells);
        // The read-only wrapper stops callers from adding or removing cells through TableCells.
        this.TableCells = internalList.AsReadOnly();
    }
}
