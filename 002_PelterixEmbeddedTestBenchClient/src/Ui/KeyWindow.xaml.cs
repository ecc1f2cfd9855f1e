using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls;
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
        private readonly KeyControlViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyWindow"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public KeyWindow(ITestProject project)
        {
            InitializeComponent();
            // The view model wraps the given project, so key edits apply to it.
            vm = new KeyControlViewModel(project);
            this.DataContext = vm;
        }

        /// <summary>
        /// Wired to the Closing event in the XAML, so it runs before the window closes and can
        /// still veto it.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var duplicatedKeys = vm.KeyListVM.GetListOfDuplicatedKeyIdentifers();
            // The dialog only appears when duplicates exist; answering No cancels the close, while
            // Yes or an empty list lets the window close with duplicates left in place.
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
    }
}
