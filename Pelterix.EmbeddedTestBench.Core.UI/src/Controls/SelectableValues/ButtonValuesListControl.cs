/*
 * Edits a list of selectable values and is registered as the property editor for three editor
 * identifiers. The list lives in the SelectableValues dependency property, which is marked as the
 * edit value. Buttons add a fresh value with ExpectedSelection false, or remove the value held in
 * a button's Tag. Cut, copy, paste and delete act on the list view's selected items, and copy and
 * paste share a private buffer of copies. Losing keyboard focus clears the list view's selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;

/// <summary>
/// Interaction logic for ButtonValuesListControl.xaml
/// </summary>
[PropertyEditor(CoreEditorGuids.SelectableButtonEditor)]
[PropertyEditor(CoreEditorGuids.SelectableValueCheckboxListEditor)]
[PropertyEditor(CoreEditorGuids.SelectableRadiobuttonEditor)]
public sealed partial class ButtonValuesListControl
{
    #region Properties

    /// <summary>
    /// A WPF metadata default is one collection instance shared by every control, so the
    /// constructor replaces it with a fresh collection per control.
    /// </summary>
    [PropertyEditorEditValueDependencyProperty]
    public static readonly DependencyProperty ButtonsValuesDependencyProperty =
        DependencyProperty.Register(
                                    nameof(SelectableValues),
                                    typeof(ObservableCollection<ISelectableValue>),
                                    typeof(ButtonValuesListControl),
                                    new PropertyMetadata(
                                                                                        new ObservableCollection<ISelectableValue>()
                                                                                       )
                                   );

    /// <summary>
    /// Liste mit <see cref="ISelectableValue"/> welche als Buttons dargestellt werden sollen.
    /// </summary>
    public ObservableCollection<ISelectableValue> SelectableValues
    {
        get => (ObservableCollection<ISelectableValue>)GetValue(ButtonsValuesDependencyProperty);
        set
        {
            // Null is rejected only through this wrapper; SetValue calls and bindings do not pass
            // through it.
            ArgumentNullException.ThrowIfNull(value);

            SetValue(ButtonsValuesDependencyProperty, value);
        }
    }

    #endregion Properties

    #region Construction

    public ButtonValuesListControl()
    {
        InitializeComponent();
        // SetCurrentValue gives each control its own collection while leaving any binding on the
        // property in force, so Add in the handlers never changes the shared default.
        SetCurrentValue(ButtonsValuesDependencyProperty, new ObservableCollection<ISelectableValue>());
    }

    #endregion Construction

    #region EventHandling

    private void ButtonAddSelectableValueClicked(object sender, RoutedEventArgs e)
    {
        var selectableValue = new SelectableValue()
        {
            ExpectedSelection = false
        };

        SelectableValues.Add(selectableValue);
    }

    private void ButtonRemoveSingleSelectableValueClicked(object sender, RoutedEventArgs e)
    {
        // Each row's remove button carries its value in Tag; clicks from anything else are
        // ignored.
        if (sender is Button button)
        {
            if (button.Tag is ISelectableValue selectableValue)
            {
                SelectableValues.Remove(selectableValue);
            }
        }
    }

    #region Clipboard

    /// <summary>
    /// Null until the first copy or cut, which keeps paste disabled. It holds results of
    /// CreateDeepCopy, not the originals, so edits made after copying don't change what is pasted.
    /// </summary>
    private List<ISelectableValue>? copiedSelectableValues;

    private void CommandCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Enabled whenever at least one row is selected; copy and delete use the same test.
        e.CanExecute = mainValuesListView.SelectedItem != null;
    }

    private void CommandCut_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // Copy runs first so the buffer is filled before the selected values leave the list.
        CommandCopy_Executed(sender, e);
        RemoveSelectedElements();
    }

    private void CommandCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = mainValuesListView.SelectedItem != null;
    }

    private void CommandCopy_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // Each copy replaces the buffer entirely. OfType drops any selected item that is not an
        // ISelectableValue.
        copiedSelectableValues = mainValuesListView.SelectedItems.OfType<ISelectableValue>().Select(value => value.CreateDeepCopy()).ToList();
    }

    private void CommandPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Once anything has been copied, paste stays enabled, even after the copied rows are
        // deleted.
        e.CanExecute = copiedSelectableValues is not null;
    }

    private void CommandPaste_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // Fresh copies are added on every paste, so pasting twice adds distinct instances.
        copiedSelectableValues?.ForEach(value => SelectableValues.Add(value.CreateDeepCopy()));
    }

    private void CommandDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = mainValuesListView.SelectedItem != null;
    }

    private void CommandDelete_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        RemoveSelectedElements();
    }

    #endregion Clipboard

    /// <summary>
    /// Deselect all selected values after focus was lost.
    /// </summary>
    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
    {
        // Only the change to false clears the selection; gaining focus leaves it as it is.
        if (e.NewValue is bool isFocused && !isFocused)
        {
            mainValuesListView.UnselectAll();
        }

        base.OnIsKeyboardFocusWithinChanged(e);
    }

    #endregion EventHandling

    private void RemoveSelectedElements()
    {
        // The snapshot lets the loop remove values without enumerating SelectedItems while
        // removals change it.
        foreach (var selectableValue in new List<ISelectableValue>(mainValuesListView.SelectedItems.OfType<ISelectableValue>()))
        {
            SelectableValues.Remove(selectableValue);
        }
    }
}
