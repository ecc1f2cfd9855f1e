namespace Pelterix.EmbeddedTestBench.Client.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// DataGrid hat keine direkt zugreifbaren Methoden. Solche müssen maunell realisiert werden
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// Implementiert die GetRowContainingElement-Methode
        /// </summary>
        public static DataGridRow? GetDataGridRowByRoutedEventArgs(RoutedEventArgs e)
        {
            // The cell comes either straight from the event source or from a walk up the visual
            // tree. The method returns null when the source has no DataGridCell ancestor.
            DependencyObject? dataGridCell;
            if (e?.OriginalSource is DataGridCell)
            {
                dataGridCell = e.OriginalSource as DataGridCell;
            }
            else
            {
                dataGridCell = VisualTreeHelper.GetParent(e?.OriginalSource as DependencyObject);

                if (dataGridCell == null)
                {
                    return null;
                }

                // Suche so lange in den DependencyObjects, bis EINS der Typen DataGridCell ist.
                while (dataGridCell.GetType() != typeof(DataGridCell))
                {
                    dataGridCell = VisualTreeHelper.GetParent(dataGridCell);
                    if (dataGridCell == null)
                    {
                        return null;
                    }
                }
            }

            // Both branches leave a DataGridCell here, so this check only satisfies nullability
            // for the cast below.
            ArgumentNullException.ThrowIfNull(dataGridCell as DataGridCell, "selectedCell");

            // Methode aufrufen, das übergib ein Element auf dem gesucht werden soll.
            return DataGridRow.GetRowContainingElement(dataGridCell as DataGridCell);
        }


    }
}
