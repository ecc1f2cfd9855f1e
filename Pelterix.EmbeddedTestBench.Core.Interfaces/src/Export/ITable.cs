/*
 * A table exported as a flat collection of cells, where each cell carries its own row and column
 * position.
 */
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface ITable
{
    IReadOnlyCollection<ITableCell> TableCells { get; }
}
