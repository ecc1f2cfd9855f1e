using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using Microsoft.Win32;

using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for a file path: a text box and a button that opens a file dialog.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.FileSelectionEditor)]
    public sealed partial class FileSelectionControl : UserControl
    {
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(string),
            typeof(FileSelectionControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string EditValue
        {
            get { return (string)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public FileSelectionControl()
        {
            InitializeComponent();
        }

        private void SelectFileButtonClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { FileName = EditValue ?? string.Empty, CheckFileExists = false };

            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                EditValue = dialog.FileName;
            }
        }
    }
}
