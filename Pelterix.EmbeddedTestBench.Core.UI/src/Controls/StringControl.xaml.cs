/*
 * Property editor for a text value. The string dependency property EditValue is what the XAML
 * binds to, and it carries the PropertyEditor edit-value attribute. Its default is an empty
 * string, and its CLR setter rejects null, so code that assigns through the property never stores
 * null. The control has no other logic beyond loading its layout.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für StringControl.xaml
    /// </summary>
    [PropertyEditor("{7745E0BE-5500-4CA4-B657-5C996914325B}")]
    public partial class StringControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The empty-string default means a new control starts with non-null text.
        /// </summary>
        [PropertyEditorEditValueDependencyPropertyAttribute]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(string),
            typeof(StringControl),
            new PropertyMetadata(string.Empty));

        #endregion Fields

        #region Properties

        public string EditValue
        {
            get { return (string)GetValue(EditValueDependencyProperty); }
            set
            {
                // Throws ArgumentNullException for null. Writes that go straight through SetValue,
                // such as bindings, do not pass through this check.
                ArgumentNullException.ThrowIfNull(value);

                SetValue(EditValueDependencyProperty, value);
            }
        }

        #endregion Properties

        #region Constructors

        public StringControl()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
