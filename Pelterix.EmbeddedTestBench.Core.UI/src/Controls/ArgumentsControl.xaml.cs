using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Model;

using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for a command line argument list: one row per argument (position, description, text)
    /// with buttons to add and remove arguments.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.ArgumentsEditor)]
    public sealed partial class ArgumentsControl : UserControl
    {
        /// <summary>
        /// The list itself is kept; adding, removing and typing change the entries in it.
        /// </summary>
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(ObservableArgumentList),
            typeof(ArgumentsControl),
            new PropertyMetadata(null));

        public ObservableArgumentList EditValue
        {
            get { return (ObservableArgumentList)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public ArgumentsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list numbers the new argument itself.
        /// </summary>
        private void ButtonAddArgumentClicked(object sender, RoutedEventArgs e)
            => EditValue?.Add(new SingleArgumentWrapper(string.Empty, string.Empty, 0));

        private void ButtonRemoveArgumentClicked(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.Tag is SingleArgumentWrapper argument)
            {
                EditValue?.Remove(argument);
            }
        }
    }
}
