using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Controls.Editors
{
    /// <summary>
    /// Editor for the module configuration of a multiplexer hardware: the modules in slot order,
    /// each with its number of channels.
    /// </summary>
    [PropertyEditor("{E8C966CB-5BD1-4AB9-82D0-AA43652E9D92}")]
    public sealed partial class Mux34970AModuleConfigEditor : UserControl
    {
        /// <summary>
        /// The configuration itself is kept; modules are added to and removed from its list.
        /// </summary>
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(Mux34970AModuleConfig),
            typeof(Mux34970AModuleConfigEditor),
            new PropertyMetadata(null));

        public Mux34970AModuleConfig EditValue
        {
            get { return (Mux34970AModuleConfig)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public Mux34970AModuleConfigEditor()
        {
            InitializeComponent();
        }

        private void AddModule_Click(object sender, RoutedEventArgs e)
        {
            EditValue?.Modules.Add(new Mux34970AModuleDefinition());
        }

        private void RemoveModule_Click(object sender, RoutedEventArgs e)
        {
            if (modulesListBox.SelectedItem is Mux34970AModuleDefinition selectedModule)
            {
                EditValue?.Modules.Remove(selectedModule);
            }
        }
    }
}
