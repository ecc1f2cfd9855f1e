/*
 * Lets the user pick a target file and reorder the export columns, then hands the export to the
 * view model and reports whether it worked. The view model is the data context and holds the file
 * path and column order; the window only forwards clicks to it.
 */
using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Dialog;
using Pelterix.EmbeddedTestBench.Core.Model;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.Ui.Key
{
    /// <summary>
    /// Interaction logic for KeyExportDialog.xaml: writes keys to a semicolon-separated CSV file in
    /// the column order shown.
    /// </summary>
    public partial class KeyExportDialog : Window
    {
        private readonly KeyExportDialogViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyExportDialog"/> class.
        /// </summary>
        public KeyExportDialog(KeyExportDialogViewModel viewModel)
        {
            InitializeComponent();
            vm = viewModel;
            DataContext = vm;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = StringLUT.CsvFileFilter, DefaultExt = ".csv" };
            if (dialog.ShowDialog(this) == true)
            {
                vm.FilePath = dialog.FileName;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            // Moving acts only on a selected column row; with nothing selected the click does
            // nothing.
            if (dgColumns.SelectedItem is KeyPropertyWithNames column)
            {
                vm.MoveKeyValueUp(column);
            }
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            if (dgColumns.SelectedItem is KeyPropertyWithNames column)
            {
                vm.MoveKeyValueDown(column);
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // A blank path is refused before any export is tried, and the dialog stays open.
            if (string.IsNullOrWhiteSpace(vm.FilePath))
            {
                MessageBox.Show(this, StringLUT.VM_KeyImport_MissingFile, StringLUT.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The window closes only when the view model reports the file as written; otherwise an
            // error is shown and the user can try again.
            if (vm.exportCsv())
            {
                Close();
            }
            else
            {
                MessageBox.Show(this, StringLUT.KeyExport_FileNotWritten, StringLUT.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
