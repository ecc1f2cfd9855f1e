using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for a hardware list: one check box per hardware of the project, ticked when the step
    /// uses it.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.HardwareSelectionEditor)]
    public sealed partial class HardwareSelectionControl : UserControl
    {
        /// <summary>
        /// The list itself is kept; ticking changes the selections in it.
        /// </summary>
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(IEnumerable),
            typeof(HardwareSelectionControl),
            new PropertyMetadata(null));

        public IEnumerable EditValue
        {
            get { return (IEnumerable)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public HardwareSelectionControl()
        {
            InitializeComponent();
        }
    }
}
