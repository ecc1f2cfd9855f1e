/*
 * Backs the editor of a step's script path. EditValue holds the path and binds two-way by default,
 * so a file chosen in the dialog is written straight back to the edited property. The open button
 * hands an existing file to the shell, which starts the program the system has registered for it.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls
{
    /// <summary>
    /// Editor of the Python script of a step: the path of the .py file, a button that selects it
    /// and one that opens it in the program the system uses for it.
    /// </summary>
    [PropertyEditor(PythonEditorGuids.FileEditor)]
    public sealed partial class PythonFileControl : UserControl
    {
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(string),
            typeof(PythonFileControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string EditValue
        {
            get { return (string)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public PythonFileControl()
        {
            InitializeComponent();
        }

        private void SelectFileButtonClicked(object sender, RoutedEventArgs e)
        {
            // The current path preselects the file in the dialog, and a null path becomes an empty
            // name.
            var dialog = new OpenFileDialog { FileName = EditValue ?? string.Empty, Filter = StringLUT.Filter_PythonFile };

            // ShowDialog returns false or null when the dialog is cancelled, so the path only
            // changes after the user confirms a file.
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                EditValue = dialog.FileName;
            }
        }

        private void OpenFileButtonClicked(object sender, RoutedEventArgs e)
        {
            // An empty path, or a path whose file does not exist, only shows a warning, so
            // Process.Start is never given a missing file.
            if (string.IsNullOrWhiteSpace(EditValue) || !File.Exists(EditValue))
            {
                MessageBox.Show(Window.GetWindow(this), StringLUT.Error_NoScriptSelected, StringLUT.Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // UseShellExecute lets the system choose the program for the file's extension. The
            // returned Process, null when no new process is started, is disposed at once because
            // nothing waits on it.
            Process.Start(new ProcessStartInfo(EditValue) { UseShellExecute = true })?.Dispose();
        }
    }
}
