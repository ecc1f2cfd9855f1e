/*
 * Backs the editor of a string property. EditValue starts as an empty string and binds two-way by
 * default, so edits in the control flow back to the bound property without extra code.
 */
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Controls;

/// <summary>
/// Editor of the sample step's demo string (<see cref="SamplePluginEditorGuids.CustomStringEditor" />):
/// a text box that takes several lines.
/// </summary>
[PropertyEditor(SamplePluginEditorGuids.CustomStringEditor)]
public sealed partial class CustomStringControl : UserControl
{
    [PropertyEditorEditValueDependencyProperty]
    public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
        nameof(EditValue),
        typeof(string),
        typeof(CustomStringControl),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public string EditValue
    {
        get => (string)GetValue(EditValueDependencyProperty);
        set => SetValue(EditValueDependencyProperty, value);
    }

    public CustomStringControl()
    {
        // Loads the control's XAML layout. It has to run before the control is shown or bound.
        InitializeComponent();
    }
}
