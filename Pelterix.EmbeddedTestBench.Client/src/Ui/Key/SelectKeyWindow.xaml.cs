using Pelterix.EmbeddedTestBench.Client.ViewModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using System.Collections.ObjectModel;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.Ui.Key
{
    /// <summary>
    /// Interaction logic for SelectKeyWindow.xaml: picks project keys for a test case or test step.
    /// </summary>
    public partial class SelectKeyWindow : Window
    {
        private readonly SelectKeyViewModel vm;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectKeyWindow"/> class.
        /// </summary>
        /// <param name="selectedKeys">The keys of the edited element; changed in place.</param>
        /// <param name="project">The project whose keys are offered.</param>
        public SelectKeyWindow(ObservableCollection<IKey> selectedKeys, ITestProject project)
        {
            InitializeComponent();
            vm = new SelectKeyViewModel(selectedKeys, project);
            DataContext = vm;
            Owner = Application.Current?.MainWindow;
        }

        private void AddKey_Click(object sender, RoutedEventArgs e) => vm.AddKey(lvKeys.SelectedItem as IKey);

        private void RemoveKey_Click(object sender, RoutedEventArgs e) => vm.RemoveKey(lbSelected.SelectedItem as IKey);

        private void Close_Click(object sender, RoutedEventArgs e) => Close();
    }
}
