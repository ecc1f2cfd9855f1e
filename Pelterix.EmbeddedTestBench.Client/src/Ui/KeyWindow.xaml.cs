/*
 * Provides a window for editing a test project's keys, key types and key categories. One view
 * model is built from the project and bound as the window's data context. Each button handler
 * forwards its action to that view model, or to its key list or key type editor part. Handlers
 * that work on a selection read it from a named list or grid, and do nothing when no matching item
 * is selected. On closing, the user is warned about duplicated key identifiers and may cancel the
 * close.
 */
using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls;
using Pelterix.EmbeddedTestBench.Client.Ui.Key;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.Ui
{
    /// <summary>
    /// Interaction logic for KeyWindow.xaml.
    /// </summary>
    public partial class KeyWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and used by every handler, so all of them act on the
        /// same project state.
        /// </summary>
        private readonly KeyControlViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyWindow"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public KeyWindow(ITestProject project)
        {
            InitializeComponent();
            // The view model is created after InitializeComponent and then set as DataContext, so
            // the XAML bindings resolve against it.
            vm = new KeyControlViewModel(project);
            this.DataContext = vm;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var duplicatedKeys = vm.KeyListVM.GetListOfDuplicatedKeyIdentifiers();
            // Because of the short-circuit, the message box appears only when duplicates exist.
            // For duplicates A and B, "A, B" fills the format placeholder. Answering Yes lets the
            // window close with the duplicates still in place.
            if (duplicatedKeys.Count > 0 && MessageBox.Show(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        StringLUT.DuplicatedKeyIdentifiers,
                        string.Join(", ", duplicatedKeys.ToArray())),
                    StringLUT.Warning,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }

        private void ApplyFilter_Click(object sender, RoutedEventArgs e) => vm.ApplyFilters();

        private void ClearFilter_Click(object sender, RoutedEventArgs e) => vm.ClearFilters();

        /// <summary>
        /// Ticking or unticking a filter box re-applies the filters at once, the same as the apply
        /// button.
        /// </summary>
        private void FilterCheckBox_Click(object sender, RoutedEventArgs e) => vm.ApplyFilters();

        private void AddKey_Click(object sender, RoutedEventArgs e) => vm.KeyListVM.AddNewKey();

        private void DeleteKey_Click(object sender, RoutedEventArgs e)
        {
            // The empty property pattern matches any non-null value, so nothing is deleted when no
            // key is selected.
            if (vm.KeyListVM.SelectedKey is { } key)
            {
                vm.KeyListVM.DeleteKey(key);
            }
        }

        private void ImportCsv_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, and Owner keeps the dialog in front of
            // this window.
            new KeyImportDialog(vm.CreateImportViewModel()) { Owner = this }.ShowDialog();
        }

        private void ExportCsv_Click(object sender, RoutedEventArgs e)
        {
            new KeyExportDialog(vm.CreateExportViewModel()) { Owner = this }.ShowDialog();
        }

        private void EditKeyType_Click(object sender, RoutedEventArgs e)
        {
            // The editor works on a copy, so the list entry only changes when the copy is saved.
            if (lbKeyTypes.SelectedItem is IKeyType keyType)
            {
                vm.KeyTypeEditorVM.CurrentKeyType = keyType.CreateDeepCopy();
            }
        }

        private void DeleteKeyType_Click(object sender, RoutedEventArgs e)
        {
            if (lbKeyTypes.SelectedItem is IKeyType keyType)
            {
                // The keys using the type are found and cleared of it first, while the type still
                // exists, and only then is the type deleted.
                KeyTypeEditorControlViewModel.ClearKeyType(vm.KeyTypeEditorVM.GetKeysUsingKeyType(keyType));
                vm.KeyTypeEditorVM.DeleteKeyType(keyType);
            }
        }

        private void NewKeyType_Click(object sender, RoutedEventArgs e) => vm.KeyTypeEditorVM.CreateNewKeyType();

        private void SaveKeyType_Click(object sender, RoutedEventArgs e) => vm.KeyTypeEditorVM.SaveKeyType();

        private void SelectKeyTypeIcon_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = StringLUT.ImageFileFilter };
            // ShowDialog returns a nullable bool, so a cancelled or null result both leave the
            // icon unchanged.
            if (dialog.ShowDialog(this) == true)
            {
                vm.KeyTypeEditorVM.SetNewIcon(dialog.FileName);
            }
        }

        private void AddCategory_Click(object sender, RoutedEventArgs e) => vm.AddKeyCategory();

        private void DeleteCategory_Click(object sender, RoutedEventArgs e)
        {
            if (dgCategories.SelectedItem is IKeyCategory category)
            {
                vm.DeleteKeyCategory(category);
            }
        }
    }
}
