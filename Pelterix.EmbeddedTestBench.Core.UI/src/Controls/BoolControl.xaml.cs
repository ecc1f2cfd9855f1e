using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for a <see cref="bool" /> property: a check box.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.BoolEditor)]
    public sealed partial class BoolControl : UserControl
    {
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(bool),
            typeof(BoolControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool EditValue
        {
            get { return (bool)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public BoolControl()
        {
            InitializeComponent();
        }
    }
}
