/*
 * Edits a list of IRequestableValue items held in an ObservableCollection dependency property. A
 * combo box chooses the type of a new item, and the Add button creates it. Each row's buttons
 * carry their item in Tag: one opens a modal settings window matched to the item's type, the other
 * removes the item. Cut, copy, paste and delete commands work on the list view's selection through
 * a private, per-instance clipboard of deep copies. The selection is cleared when keyboard focus
 * leaves the control, which disables the selection-based commands.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues.ViewModels;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaction logic for RequestableValuesListControl.xaml
    /// </summary>
    [PropertyEditor("{31B3E849-8FA8-4F35-85B6-B7F1258336CF}")]
    public partial class RequestableValuesListControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Null until the first copy or cut, and paste stays disabled until then. It holds deep
        /// copies taken at copy time.
        /// </summary>
        private List<IRequestableValue> copiedRequestableValues;

        /// <summary>
        /// The default collection in the metadata is one instance shared by all controls. The
        /// constructor replaces it per instance.
        /// </summary>
        [PropertyEditorEditValueDependencyPropertyAttribute]
        public static readonly DependencyProperty RequestableValuesDependencyProperty = DependencyProperty.Register(
            nameof(RequestableValues),
            typeof(ObservableCollection<IRequestableValue>),
            typeof(RequestableValuesListControl),
            new PropertyMetadata(new ObservableCollection<IRequestableValue>()));

        #endregion Fields

        #region Properties

        public ObservableCollection<IRequestableValue> RequestableValues
        {
            get { return (ObservableCollection<IRequestableValue>)GetValue(RequestableValuesDependencyProperty); }
            set
            {
                // Rejecting null through this setter lets the handlers call Add and Remove on
                // RequestableValues without checks.
                ArgumentNullException.ThrowIfNull(value);

                SetValue(RequestableValuesDependencyProperty, value);
            }
        }

        /// <summary>
        /// Kept in sync with <see cref="GetRequestableValueForCurrentComboBoxIndex"/>
        /// </summary>
        public static IReadOnlyList<string> AvailableNewRequestableValues => new List<string>
        {
            EditorText.AddNewRequestableValue_String,
            EditorText.AddNewRequestableValue_Integer,
            EditorText.AddNewRequestableValue_Double,
            EditorText.AddNewRequestableValue_DateTime
        };

        #endregion Properties

        #region Constructors

        public RequestableValuesListControl()
        {
            InitializeComponent();
            // Gives each instance its own collection, so Add does not write into the shared
            // default. SetCurrentValue keeps the value source unchanged, so a binding applied
            // later still replaces it.
            SetCurrentValue(RequestableValuesDependencyProperty, new ObservableCollection<IRequestableValue>());
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Kept in sync with <see cref="AvailableNewRequestableValues"/>
        /// </summary>
        private IRequestableValue GetRequestableValueForCurrentComboBoxIndex()
        {
            // Indexes follow the order of AvailableNewRequestableValues. For example, index 2
            // ("Double") creates a DoubleRequestableValue. An index of -1, or any index past 3,
            // throws.
            switch (comboBoxNewRequestableValue.SelectedIndex)
            {
                case 0:
                    return new BasicRequestableValue();
                case 1:
                    return new IntegerRequestableValue();
                case 2:
                    return new DoubleRequestableValue();
                case 3:
                    return new Model.RequestableValues.DateTimeRequestableValue();
                default:
                    throw new NotImplementedException();
            }
        }

        private void RemoveSelectedElements()
        {
            // The selection is copied first, because removing items from the bound collection also
            // changes SelectedItems while the loop runs.
            foreach (var rv in new List<IRequestableValue>(mainValuesListView.SelectedItems.OfType<IRequestableValue>()))
            {
                RequestableValues.Remove(rv);
            }
        }

        /// <summary>
        /// Reselect the combo box value when necessary
        /// </summary>
        private void comboBoxNewRequestableValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, for example after the items are reset, the first
            // entry is reselected. This keeps the factory switch from reaching its throwing
            // default when Add is clicked.
            if (sender is ComboBox cbox
                && cbox.SelectedIndex == -1
                && cbox.Items.Count > 0)
            {
                cbox.SelectedIndex = 0;
            }
        }

        private void ButtonAddRequestableValueClicked(object sender, RoutedEventArgs e)
        {
            var newRequestableValue = GetRequestableValueForCurrentComboBoxIndex();

            RequestableValues.Add(newRequestableValue);
        }

        private void ButtonChangeSettingsRequestableValueClicked(object sender, RoutedEventArgs e)
        {
            // This handler serves the settings button on every row. The row's value arrives in
            // Tag.
            if (sender is not Button b)
            {
                return;
            }

            //
            // Display a matching dialog for the requestable value
            //

            if (b.Tag is IRequestableValue rv)
            {
                // Each case wraps the value in its type's view model and shows the matching window
                // modally, owned by the main window. The window is disposed once it closes. Any
                // other IRequestableValue type throws.
                switch (rv)
                {
                    case BasicRequestableValue basicValue:
                        var stringViewModel = new EditRequestableValueSettingsViewModel<string>(basicValue);

                        using (var stringWindow = new EditRequestableStringValueSettingsWindow(Application.Current.MainWindow, stringViewModel))
                        {
                            stringWindow.ShowDialog();
                        }
                        break;
                    case IntegerRequestableValue integerValue:
                        var integerViewModel = new EditRequestableIntegerValueSettingsViewModel(integerValue);
                        using (var integerWindow = new EditRequestableIntegerValueSettingsWindow(Application.Current.MainWindow, integerViewModel))
                        {
                            integerWindow.ShowDialog();
                        }
                        break;
                    case DoubleRequestableValue doubleValue:
                        var doubleViewModel = new EditRequestableDoubleValueSettingsViewModel(doubleValue);
                        using (var doubleWindow = new EditRequestableDoubleValueSettingsWindow(Application.Current.MainWindow, doubleViewModel))
                        {
                            doubleWindow.ShowDialog();
                        }
                        break;
                    case Model.RequestableValues.DateTimeRequestableValue dateTimeValue:
                        var dateTimeViewModel = new EditRequestableDateTimeValueSettingsViewModel(dateTimeValue);
                        using (var dateTimeWindow = new EditRequestableDateTimeValueSettingsWindow(Application.Current.MainWindow, dateTimeViewModel))
                        {
                            dateTimeWindow.ShowDialog();
                        }
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        private void ButtonRemoveSingleRequestableValueClicked(object sender, RoutedEventArgs e)
        {
            if (sender is not Button b)
            {
                return;
            }

            if (b.Tag is IRequestableValue rv)
            {
                // Removes the first item equal to rv. Nothing happens if it is not in the list.
                RequestableValues.Remove(rv);
            }
        }

        private void CommandCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut, copy and delete are enabled only while at least one item is selected.
            e.CanExecute = mainValuesListView.SelectedItem != null;
        }

        private void CommandCut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copying before removing leaves the clipboard holding copies of the items that were
            // cut.
            CommandCopy_Executed(sender, e);

            RemoveSelectedElements();
        }

        private void CommandCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = mainValuesListView.SelectedItem != null;
        }

        private void CommandCopy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each value is deep-copied at copy time, so later edits to the originals do not
            // change what is pasted. A new copy replaces the previous clipboard.
            copiedRequestableValues =
                new List<IRequestableValue>(
                    mainValuesListView.SelectedItems
                        .OfType<IRequestableValue>()
                        .Select(value => value.CreateDeepCopy()));
        }

        private void CommandPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stays enabled after the first copy, even if that copy was empty.
            e.CanExecute = copiedRequestableValues != null;
        }

        private void CommandPaste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each item is copied again on every paste. Pasting twice therefore adds independent
            // objects rather than the same instance twice.
            copiedRequestableValues?.ForEach(value => RequestableValues.Add(value.CreateDeepCopy()));
        }

        private void CommandDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = mainValuesListView.SelectedItem != null;
        }

        private void CommandDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveSelectedElements();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only the loss of focus clears the selection, which disables cut, copy and delete
            // until the user selects again inside the control.
            if (e.NewValue is bool isFocusWithin && !isFocusWithin)
            {
                mainValuesListView.UnselectAll();
            }

            base.OnIsKeyboardFocusWithinChanged(e);
        }

        #endregion Methods
    }
}
