using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for an enum property: a combo box with the members of the value's enum type.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.EnumEditor)]
    public sealed partial class EnumControl : UserControl
    {
        public static readonly DependencyProperty AvailableValuesDependencyProperty = DependencyProperty.Register(
            nameof(AvailableValues),
            typeof(IReadOnlyList<object>),
            typeof(EnumControl),
            new PropertyMetadata(Array.Empty<object>()));

        /// <summary>
        /// The members offered follow the type of the bound value.
        /// </summary>
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(object),
            typeof(EnumControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public object EditValue
        {
            get { return GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public IReadOnlyList<object> AvailableValues
        {
            get { return (IReadOnlyList<object>)GetValue(AvailableValuesDependencyProperty); }
            private set { SetValue(AvailableValuesDependencyProperty, value); }
        }

        public EnumControl()
        {
            InitializeComponent();
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EnumControl control && e.NewValue is Enum value
                && (e.OldValue is null || e.OldValue.GetType() != value.GetType()))
            {
                control.AvailableValues = Enum.GetValues(value.GetType()).Cast<object>().ToList().AsReadOnly();
            }
        }
    }
}
