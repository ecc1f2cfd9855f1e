namespace Pelterix.EmbeddedTestBench.Client.Helper
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Sortiert eine übergebene ListView nach einem angegebenen Typen.
    /// </summary>
    internal sealed class ListViewSorter
    {
        /// <summary>
        /// Sort state is kept between clicks, so each ListView needs its own sorter instance.
        /// </summary>
        private GridViewColumnHeader? lastHeaderClicked;
        private ListSortDirection lastSortDirection = ListSortDirection.Ascending;
        private readonly ResourceDictionary resourceDictionary;
        private readonly Type sorterType;
        private readonly ListView view;

        /// <summary>
        /// Initialisiert die  Klasse <see cref="ListViewSorter"/>
        /// </summary>
        public ListViewSorter(ListView listView, Type sorter, ResourceDictionary resources)
        {
            view = listView;
            sorterType = sorter;
            resourceDictionary = resources;
        }

        /// <summary>
        /// Sortiert die View
        /// </summary>
        /// <param name="e">Ereignisdaten des Klicks auf einen Spaltenkopf</param>
        public void Sort(RoutedEventArgs e)
        {
            // A click on the padding header, the filler to the right of the last column, does not
            // sort. It still becomes lastHeaderClicked, so the next click on a real column starts
            // ascending again.
            if (e.OriginalSource is GridViewColumnHeader headerClicked)
            {
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection sortDirection;
                    // Ist der aktuell angeklickte Header sind anderes als der letzte?
                    if (headerClicked != lastHeaderClicked)
                    {
                        sortDirection = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (lastSortDirection == ListSortDirection.Ascending)
                        {
                            sortDirection = ListSortDirection.Descending;
                        }
                        else
                        {
                            sortDirection = ListSortDirection.Ascending;
                        }
                    }

                    // The sort key is the DisplayMemberBinding path, or else the header text, or
                    // else an empty string. For example, a column bound to "Name" sorts by "Name".
                    var columnBinding = (headerClicked.Column.DisplayMemberBinding as Binding)?.Path.Path ?? headerClicked.Column.Header as string;
                    if (columnBinding == null)
                    {
                        columnBinding = string.Empty;
                    }

                    // The default view is shared by every control bound to the same source, so
                    // they all see this order.
                    var dataView = CollectionViewSource.GetDefaultView(view.ItemsSource);
                    dataView.SortDescriptions.Clear();

                    if (dataView is ListCollectionView listDataView)
                    {
                        // ListCollectionView custom sorting
                        if (Activator.CreateInstance(
                                this.sorterType,
                                new object[]
                                {
                                    columnBinding,
                                    sortDirection
                                }) is IComparer sorter)
                        {
                            listDataView.CustomSort = sorter;
                        }
                    }
                    else
                    {
                        // All other collection views, SortDescription
                        var sortDescription = new SortDescription(columnBinding, sortDirection);
                        dataView.SortDescriptions.Add(sortDescription);
                    }

                    dataView.Refresh();

                    // Take care of the sort indicator
                    if (sortDirection == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                          resourceDictionary["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                          resourceDictionary["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header 
                    if (lastHeaderClicked != null && lastHeaderClicked != headerClicked)
                    {
                        lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    lastSortDirection = sortDirection;
                }

                // This is also set for padding clicks, which resets the toggle.
                lastHeaderClicked = headerClicked;
            }
        }
    }
}
