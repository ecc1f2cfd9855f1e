using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Dialog;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.Ui.Key
{
    /// <summary>
    /// Interaction logic for KeyImportDialog.xaml: reads keys from a semicolon-separated CSV file.
    /// </summary>
    public partial class KeyImportDialog : Window
    {
        private readonly KeyImportDialogViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyImportDialog"/> class.
        /// </summary>
        public KeyImportDialog(KeyImportDialogViewModel viewModel)
        {
            InitializeComponent();
            vm = viewModel;
            DataContext = vm;
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = StringLUT.CsvFileFilter };
            if (dialog.ShowDialog(this) == true)
            {
                vm.FilePath = dialog.FileName;
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // The file is read first; the existing keys are only deleted once it has been read.
            vm.LoadFile(vm.FilePath);
            if (vm.DeleteExistingKeys && vm.ColumnNames.Count > 0)
            {
                vm.DeleteKeys();
            }

            vm.ImportKeys();
            Close();
        }
    }
}
