using System;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;
using System.Collections.Generic;
using System.Linq;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper
{
    /// <summary>
    /// A <see cref="ComboBoxWithItemsBase{T}"/> is a combo box that displays the predefined items of a passed array and processes their selection.
    /// </summary>
    /// <typeparam name="T">Type of the combo box's items.</typeparam>
    public abstract class ComboBoxWithItemsBase<T> : ComboBox where T : struct
    {
        /// <summary>
        /// Creates a new instance of the combo box.
        /// </summary>
        /// <param name="comboBoxItems">The combo box's items.</param>
        protected ComboBoxWithItemsBase(IReadOnlyCollection<ComboBoxItem<T>> comboBoxItems)
        {
            if (comboBoxItems is null)
            {
                throw new ArgumentNullException(nameof(comboBoxItems));
            }

            // An empty set is rejected because the constructor selects index 0, which needs at
            // least one item.
            if (!comboBoxItems.Any())
            {
                throw new ArgumentException(ExceptionMessages.NoComboBoxItems, nameof(comboBoxItems));
            }

            // Assigned before SelectedIndex so that index 0 refers to the first choice.
            ItemsSource = comboBoxItems;

            // Select the first option as the initially selected value
            SelectedIndex = 0;

            // Configure combo box to select and display
            SelectedValuePath = nameof(ComboBoxItem<T>.Value);
            // nameof keeps both binding paths in step if Value or DisplayName is renamed.
            DisplayMemberPath = nameof(ComboBoxItem<T>.DisplayName);
        }
    }
}
