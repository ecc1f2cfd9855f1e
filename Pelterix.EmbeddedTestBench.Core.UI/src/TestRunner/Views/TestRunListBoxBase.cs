/*
 * Keeps one selected item in step across several ListBoxes nested inside a main ListBox, which
 * each subclass supplies through GetMainListBox, and the SelectedItem of the DataContext model.
 * When the user picks an item in an inner box, ListBox_SelectionChanged hands it to the model and
 * clears every other inner box. When an inner box loads, InnerListBox_Loaded calls SelectItem to
 * restore the model's selection into all inner boxes. The pauseSelectionChanged flag stops those
 * programmatic SelectedIndex writes from feeding back into the model.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.Views;

/// <summary>
/// Basisklasse für Controls mit einer Liste der ausführbaren Testobjekte.
/// </summary>
/// <typeparam name="TTestExecutable">Typ des ausführbaren Testobjektes (verwaltet von Autofac).</typeparam>
[SuppressMessage("SonarLint", "CS8652:„in Preview verfügbares Feature“ verwenden",
Justification = "Feature ist verfügbar. M.Muster 23.09.2025")]
internal abstract class TestRunListBoxBase<TTestExecutable> : UserControl
   where TTestExecutable : class, ITestExecutableWithDisplayName
{
   /// <summary>
   /// True only while SelectItem runs, so that selection events raised by its own SelectedIndex
   /// writes are ignored.
   /// </summary>
   private bool pauseSelectionChanged;

   protected void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
   {
      if (pauseSelectionChanged)
      {
         return;
      }

      // Bei Auswahl des Items in der Liste die Auswahl an die DataContext-Property "SelectedItem" weiterreichen
      if (sender is ListBox listBox && DataContext is TestRunnerListBoxModel<TTestExecutable> listModel
                                    && listBox.SelectedItem is TestRunnerListBoxSubItemModel<TTestExecutable> item)
      {
         listModel.SelectedItem = item;

         // Andere ListBoxen auf unselect setzen
         foreach (ListBox otherListBox in FindVisualChildren<ListBox>(GetMainListBox()))
         {
            if (otherListBox != listBox)
            {
               // This raises SelectionChanged on the other box, but its SelectedItem is then null,
               // so the pattern check above fails and the model keeps the item just set.
               otherListBox.SelectedIndex = -1;
            }
         }
      }
   }

   /// <summary>
   /// Depth-first, pre-order walk that lazily yields every descendant of type T at any depth, while
   /// depObj itself is never yielded.
   /// </summary>
   private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
   {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
      {
         DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
         if (child != null)
         {
            if (child is T t)
            {
               yield return t;
            }

            foreach (T childOfChild in FindVisualChildren<T>(child))
            {
               yield return childOfChild;
            }
         }
      }
   }

   private void SelectItem(TestRunnerListBoxSubItemModel<TTestExecutable>? item)
   {
      pauseSelectionChanged = true;
      ListBox listBox = GetMainListBox();
      if (item is null)
      {
         // Auswahl in allen ListBoxen aufheben
         foreach (ListBox innerListBox in FindVisualChildren<ListBox>(listBox))
         {
            innerListBox.SelectedIndex = -1;
         }
      }
      else
      {
         foreach (ListBox innerListBox in FindVisualChildren<ListBox>(listBox))
         {
            // IndexOf gives -1 when the item is not in that box, so boxes without it are cleared
            // and only the box holding it selects it.
            innerListBox.SelectedIndex = innerListBox.Items.IndexOf(item);
         }
      }

      pauseSelectionChanged = false;
   }

   protected void InnerListBox_Loaded(object sender, System.EventArgs e)
   {
      // Innere Listbox wurde geladen. Prüfen, ob aktuell ein Item gewählt ist.
      if (DataContext is TestRunnerListBoxModel<TTestExecutable> listModel)
      {
         // This runs on every inner box load and re-applies the model's selection to all inner
         // boxes found so far, so boxes loaded later still pick it up.
         SelectItem(listModel.SelectedItem);
      }
   }

   protected abstract ListBox GetMainListBox();
}
