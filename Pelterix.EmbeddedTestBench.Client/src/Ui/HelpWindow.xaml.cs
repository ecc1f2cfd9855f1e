using System;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Security;
using Markdig;
using Markdig.Wpf;

namespace Pelterix.EmbeddedTestBench.Client.Ui
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            OpenHelpFile();
        }

        private void OpenHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            // Link targets arrive with forward slashes; backslashes let the prefix check below
            // match, e.g. "help/deutsch/A.md" becomes "help\deutsch\A.md".
            string file = e.Parameter.ToString().Replace("/", "\\", true, System.Globalization.CultureInfo.InvariantCulture);
            OpenHelpFile(file);
        }

        private static MarkdownPipeline BuildPipeline()
        {
            return new MarkdownPipelineBuilder().UseSupportedExtensions().Build();
        }

        private void OpenHelpFile(string file = "Main.md")
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "help", "deutsch");
            
            // Paths already under help are used as given; other names resolve inside help\deutsch,
            // so "Main.md" becomes "help\deutsch\Main.md" in the program folder.
            if(!file.StartsWith("help/", true, System.Globalization.CultureInfo.InvariantCulture)
                && !file.StartsWith("help\\", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                file = Path.Combine(folder, file);
            }
            
            // Only a missing file or folder is reported; other read errors propagate.
            try
            {
                string markdown = File.ReadAllText(file);
                Viewer.Document = Markdig.Wpf.Markdown.ToFlowDocument(markdown, BuildPipeline());   
            }
            catch(FileNotFoundException fnfError)
            {
                MessageBox.Show(fnfError.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch(DirectoryNotFoundException dirError)
            {
                MessageBox.Show(dirError.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }
    }
}
