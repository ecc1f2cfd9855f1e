/*
 * Property editor for a numeric value. It exposes a single dependency property, EditValue, which
 * the XAML binds to and which carries the PropertyEditor edit-value attribute. The code-behind
 * holds no logic beyond loading the layout, so any conversion or validation of the value is left
 * to the XAML bindings.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für NumberControl.xaml
    /// </summary>
    [PropertyEditor("{2D022A70-B144-45D3-8227-941EDA4159FE}")]
    public partial class NumberControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The property is typed object and its default is a boxed int 0, so a value of any numeric
        /// type can be stored without conversion here.
        /// </summary>
        [PropertyEditorEditValueDependencyPropertyAttribute]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(object),
            typeof(NumberControl),
            new PropertyMetadata(0));

        #endregion Fields

        #region Autogen

        public object EditValue
        {
            get { return GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        #endregion Autogen

        #region Constructors

        public NumberControl()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
