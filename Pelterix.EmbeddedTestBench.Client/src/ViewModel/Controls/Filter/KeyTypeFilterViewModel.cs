/*
 * Filters the key data grid by key type, in the same way the category filter works. When at least
 * one type in FilterValues is selected, the handler that ChangeFilter attaches rejects each key
 * whose KeyType identifier matches no selected type. Clearing the selection lets every key
 * through.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Filter;

public sealed class KeyTypeFilterViewModel : KeyFilterBaseViewModel
{
    /// <summary>
    /// The filters <see cref="KeyType"/>s.
    /// </summary>
    public ObservableCollection<IKeyType> FilterValues { get; }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyTypeFilterViewModel"/> class.
    /// </summary>
    /// <param name="values"></param>
    /// <param name="keyDataGridCVS"></param>
    public KeyTypeFilterViewModel(ObservableCollection<IKeyType> values, CollectionViewSource keyDataGridCVS)
        : base(keyDataGridCVS) => FilterValues = values;

    #endregion Constructors
    #region Methods

    protected override void FilterByKeyValue(object sender, FilterEventArgs e)
    {
        var key = e.Item as IKey;
        IList<IKeyType> filterTypes = FilterValues.Where(x => x.IsSelected).ToList();
        // With nothing selected, the method returns without touching Accepted.
        if (filterTypes.Count == 0)
        {
            return;
        }

        // A key with no KeyType yields null, so it survives only if a selected type has a null
        // identifier.
        bool keyShouldBeDisplayed = filterTypes.Any(x => x.Identifier == key!.KeyType?.Identifier);

        if (!keyShouldBeDisplayed)
        {
            e.Accepted = false;
        }
    }

    /// <summary>
    /// This only unselects the types and does not reattach the filter.
    /// </summary>
    internal void ClearFilter()
    {
        foreach (var filterKeyType in FilterValues)
        {
            filterKeyType.IsSelected = false;
        }
    }

    #endregion Methods
}
