/*
 * Shows one selectable value as a button whose click marks the value selected and closes the
 * window that hosts it. The value is required at construction, and DisplayText and ResultSuccess
 * read straight through to it.
 */
using System;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;

/// <summary>
/// Interaction logic for ButtonValueEditor.xaml
/// </summary>
public sealed partial class ButtonValueEditor
{
    private readonly ISelectableValue selectableValue;

    public string DisplayText => selectableValue.DisplayText;

    public bool ResultSuccess => selectableValue.ExpectedSelection!.Value;

    private ButtonValueEditor()
        : this(new SelectableValue())
    {
        // nothing to do
    }
    public ButtonValueEditor(ISelectableValue selectableValue)
    {
        ArgumentNullException.ThrowIfNull(selectableValue);

        this.selectableValue = selectableValue;
        InitializeComponent();
    }

    private void ButtonClicked(object sender, RoutedEventArgs e)
    {
        // Selection is set before the window closes, so code reading the value once the window has
        // closed sees it chosen.
        selectableValue.IsSelected = true;
        var win = Window.GetWindow(this);
        win.Close();
    }
}
