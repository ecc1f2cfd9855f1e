/*
 * Shows one selectable value as a check box whose state reads and writes the value's IsSelected
 * directly. The value is required at construction, and a null DisplayText shows as empty text. A
 * mouse press anywhere on the row's grid toggles the check box, so the whole row acts as a click
 * target.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;

/// <summary>
/// Interaction logic for CheckableValueEditor.xaml
/// </summary>
public sealed partial class CheckableValueEditor
{
    private readonly ISelectableValue selectableValue;

    public string DisplayText => selectableValue.DisplayText ?? string.Empty;

    public bool IsChecked
    {
        get => selectableValue?.IsSelected ?? false;
        set => selectableValue.IsSelected = value;
    }

    private CheckableValueEditor()
        : this(new SelectableValue())
    {
        // nothing to do
    }

    public CheckableValueEditor(ISelectableValue selectableValue)
    {
        ArgumentNullException.ThrowIfNull(selectableValue);

        this.selectableValue = selectableValue;

        InitializeComponent();
    }

    private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // IsChecked is a nullable bool, and negating null gives null. An indeterminate box
        // therefore stays indeterminate, while true and false swap.
        checkBox.IsChecked = !checkBox.IsChecked;
    }
}
