/*
 * Runs the editor's main window. It creates the view model and the factory for tab pages, opens a
 * project if one is given, and routes menu and tree commands to the view model. File commands that
 * could drop unsaved work first go through one save prompt, which chains into Save and Save As, so
 * a cancelled file dialog cancels the whole action. Tree commands act on the selected project
 * element and open the touched element in a tab.
 */
using Pelterix.EmbeddedTestBench.Client.Controls;
using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Client.ViewModel;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.UI.Export.Views;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Client.Ui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the editor's main window with the project tree on the
    /// left and the pages of the opened elements as tabs on the right.
    /// </summary>
    internal sealed partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Used both as the file dialogs' default extension and as the suffix of the suggested file
        /// name.
        /// </summary>
        private const string ProjectFileExtension = FileExtensions.TestProject;
        private const string TestPlanFileExtension = FileExtensions.TestPlan;

        /// <summary>
        /// Kept for the plugin settings window, which reads the loaded UI plugins from it.
        /// </summary>
        private readonly UiPluginLoader uiPluginLoader;
        private readonly MainWindowViewModel vm;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="uiPluginLoader">The loaded plugins.</param>
        /// <param name="fileName">A project file to open, or null for a new project.</param>
        public MainWindow(UiPluginLoader uiPluginLoader, string? fileName)
        {
            this.uiPluginLoader = uiPluginLoader ?? throw new ArgumentNullException(nameof(uiPluginLoader));

            // The texts the XAML asks for by key are put into the application resources before the
            // window is built; the UI plugins add theirs too (else they stay blank until a language
            // switch).
            MainWindowViewModel.AddLanguageResources(CultureInfo.CurrentUICulture);
            uiPluginLoader.ChangeLanguage(CultureInfo.CurrentUICulture);

            // The step type and hardware type providers are read from the ServiceLocator, so they
            // must be registered there before this window is created.
            var tabPageContentFactory = new TabPageContentFactory(
                ServiceLocator.Get<ITestStepTypeProvider>(),
                uiPluginLoader.GetPropertyEditorProvider(),
                ServiceLocator.Get<IHardwareTypeProvider>());
            vm = new MainWindowViewModel(uiPluginLoader, tabPageContentFactory);

            InitializeComponent();
            DataContext = vm;

            // A given file is opened through OpenProject, so a file failing with one of the caught
            // exception types shows an error instead of stopping the window from being created.
            if (fileName is not null)
            {
                OpenProject(fileName);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (!disposed)
            {
                vm.Dispose();
                disposed = true;
            }
        }

        /// <summary>
        /// A selected TreeViewItem container counts as no selection, so only bound project elements
        /// reach the view model; the commands below receive null then.
        /// </summary>
        private object? SelectedTreeItem => tvProject.SelectedItem is TreeViewItem ? null : tvProject.SelectedItem;

        #region File

        private void New_Click(object sender, RoutedEventArgs e)
        {
            // A new project replaces the current one only if the save prompt was not cancelled.
            if (AskToSaveChanges())
            {
                vm.NewProject();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // The prompt comes before the file dialog, so cancelling it never shows the dialog.
            if (!AskToSaveChanges())
            {
                return;
            }

            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = StringLUT.MainWindow_ProjectFileFilter,
                DefaultExt = ProjectFileExtension
            };
            if (dialog.ShowDialog(this) == true)
            {
                OpenProject(dialog.FileName);
            }
        }

        private void OpenProject(string fileName)
        {
            // Only these four exception types are shown as a message with the file name and the
            // error text; any other exception propagates.
            try
            {
                vm.OpenProject(fileName);
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidDataException or IOException or InvalidOperationException)
            {
                MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, StringLUT.MainWindow_ProjectNotOpened, fileName, ex.Message),
                    StringLUT.Error,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e) => Save();

        private void SaveAs_Click(object sender, RoutedEventArgs e) => SaveAs();

        /// <summary>
        /// Tries a plain save first; if the view model returns false, the Save As dialog is shown
        /// instead, and the result is false only when that dialog is cancelled.
        /// </summary>
        private bool Save() => vm.SaveProject() || SaveAs();

        private bool SaveAs()
        {
            // The suggested name is the view model's default name plus the project extension.
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = StringLUT.MainWindow_ProjectFileFilter,
                DefaultExt = ProjectFileExtension,
                FileName = vm.GetDefaultFileName() + ProjectFileExtension
            };
            if (dialog.ShowDialog(this) != true)
            {
                return false;
            }

            // Exceptions from writing are not caught here, so true means SaveProjectAs returned
            // normally.
            vm.SaveProjectAs(dialog.FileName);
            return true;
        }

        /// <summary>
        /// Asks whether unsaved changes are to be saved; false if the user cancels.
        /// </summary>
        private bool AskToSaveChanges()
        {
            // A project without unsaved changes continues without a prompt.
            if (!vm.Project.IsDirty)
            {
                return true;
            }

            // Yes returns the result of Save, so cancelling its Save As dialog cancels the caller
            // too; No continues without saving, and Cancel or closing the box stops the caller.
            return MessageBox.Show(this, StringLUT.MainWindow_SaveChanges, StringLUT.Warning,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question) switch
            {
                MessageBoxResult.Yes => Save(),
                MessageBoxResult.No => true,
                _ => false
            };
        }

        private void CreateTestPlan_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = StringLUT.MainWindow_TestPlanFileFilter,
                DefaultExt = TestPlanFileExtension,
                FileName = vm.GetDefaultFileName() + TestPlanFileExtension
            };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            // The confirmation with the file path is shown only after CreateTestPlan returns
            // without an exception.
            vm.CreateTestPlan(dialog.FileName);
            MessageBox.Show(this,
                string.Format(CultureInfo.CurrentCulture, StringLUT.MainWindow_TestPlanWritten, dialog.FileName),
                StringLUT.Information, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ExportReport_Click(object sender, RoutedEventArgs e)
        {
            // The export window is disposed by the using declaration once its modal dialog has
            // closed.
            using var exportWindow = new FastReportTestProjectExportWindow(vm.Project, vm.GetDefaultFileName(), vm.Project.DisplayName)
            {
                Owner = this
            };
            exportWindow.ShowDialog();
        }

        private void Exit_Click(object sender, RoutedEventArgs e) => Close();

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the save prompt, or its Save As dialog, keeps the window open.
            if (!AskToSaveChanges())
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region Project tree

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectedTreeItem is { } item)
            {
                vm.OpenTab(item);
            }
        }

        private void AddTestSpecification_Click(object sender, RoutedEventArgs e) => vm.OpenTab(vm.AddTestSpecification());

        private void AddTestCase_Click(object sender, RoutedEventArgs e)
        {
            // When AddTestCase returns no test case, the user is asked to select a test
            // specification first; AddTestStep below works the same way with test cases.
            if (vm.AddTestCase(SelectedTreeItem) is ITestCase testCase)
            {
                vm.OpenTab(testCase);
            }
            else
            {
                ShowSelectFirst(StringLUT.MainWindow_SelectTestSpecificationFirst);
            }
        }

        private void AddTestStep_Click(object sender, RoutedEventArgs e)
        {
            if (vm.AddTestStep(SelectedTreeItem) is ITestStep testStep)
            {
                vm.OpenTab(testStep);
            }
            else
            {
                ShowSelectFirst(StringLUT.MainWindow_SelectTestCaseFirst);
            }
        }

        private void AddHardware_Click(object sender, RoutedEventArgs e) => vm.OpenTab(vm.AddHardware());

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var item = SelectedTreeItem;
            // Only specifications, cases, steps and hardware can be removed, and the question is
            // asked only for those types, since the type check runs before the message box.
            if (item is ITestSpecification or ITestCase or ITestStep or IHardware
                && MessageBox.Show(this, StringLUT.MainWindow_RemoveQuestion, StringLUT.Warning,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                vm.Remove(item);
            }
        }

        /// <summary>
        /// The offset gives the direction: -1 moves the element up, 1 moves it down.
        /// </summary>
        private void MoveUp_Click(object sender, RoutedEventArgs e) => vm.Move(SelectedTreeItem, -1);

        private void MoveDown_Click(object sender, RoutedEventArgs e) => vm.Move(SelectedTreeItem, 1);

        private void ShowSelectFirst(string message)
            => MessageBox.Show(this, message, StringLUT.Information, MessageBoxButton.OK, MessageBoxImage.Information);

        private void CloseTab_Click(object sender, RoutedEventArgs e)
        {
            // Each tab's close button has its tab as the DataContext.
            if ((sender as FrameworkElement)?.DataContext is ProjectTab tab)
            {
                vm.CloseTab(tab);
            }
        }

        #endregion

        #region Extras, language, help

        private void Keys_Click(object sender, RoutedEventArgs e)
        {
            new KeyWindow(vm.Project) { Owner = this }.ShowDialog();
        }

        private void PluginSettings_Click(object sender, RoutedEventArgs e)
        {
            new PluginSettingsWindow(uiPluginLoader) { Owner = this }.ShowDialog();
        }

        private void Language_Click(object sender, RoutedEventArgs e)
        {
            // e.OriginalSource is the element actually clicked, whose DataContext is the language
            // entry; clicks on anything else are ignored.
            if ((e.OriginalSource as FrameworkElement)?.DataContext is ILanguage language)
            {
                vm.ChangeLanguage(language.Culture);
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Help is opened with Show, not ShowDialog, so the main window stays usable while it
            // is open.
            new HelpWindow { Owner = this }.Show();
        }

        #endregion
    }
}
