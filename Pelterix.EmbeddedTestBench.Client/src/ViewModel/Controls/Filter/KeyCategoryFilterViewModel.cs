/*
 * Filters the key data grid by category. FilterByKeyValue is the Filter handler that the base
 * class's ChangeFilter attaches. It hides each key whose category identifier matches none of the
 * categories selected in FilterValues. With no category selected, this filter hides nothing.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Filter;
public sealed class KeyCategoryFilterViewModel : KeyFilterBaseViewModel
{
    /// <summary>
    /// The filters <see cref="KeyCategory"/>s.
    /// </summary>
    public ObservableCollection<IKeyCategory> FilterValues { get; }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyCategoryFilterViewModel"/> class.
    /// </summary>
    /// <param name="values"></param>
    /// <param name="keyDataGridCVS"></param>
    public KeyCategoryFilterViewModel(ObservableCollection<IKeyCategory> values, CollectionViewSource keyDataGridCVS)
        : base(keyDataGridCVS) => FilterValues = values;

    #endregion Constructors
    #region Methods

    protected override void FilterByKeyValue(object sender, FilterEventArgs e)
    {
        var key = e.Item as IKey;
        IList<IKeyCategory> filterCategories = FilterValues.Where(x => x.IsSelected).ToList();
        if (filterCategories.Count == 0)
        {
            // Accepted is only ever set to false here, so an empty selection leaves the key's
            // Accepted value as it was.
            return;
        }

        // A key without a category compares null, so it is hidden unless a selected category's
        // identifier is null too; for example, selected identifiers A and B keep a key of category
        // B.
        bool keyShouldBeDisplayed = filterCategories.Any(x => x.Identifier == key!.Category?.Identifier);

        if (!keyShouldBeDisplayed)
        {
            e.Accepted = false;
        }
    }

    /// <summary>
    /// Deselecting every category makes the filter pass all keys the next time it runs.
    /// </summary>
    internal void ClearFilter()
    {
        foreach (var filterKeyCategory in FilterValues)
        {
            filterKeyCategory.IsSelected = false;
        }
    }

    #endregion Methods
}
