using Pelterix.EmbeddedTestBench.Core.Model;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Filter;

/// <summary>
/// Base for the key grid filters; each subclass adds its own test to the shared
/// CollectionViewSource Filter event.
/// </summary>
public abstract class KeyFilterBaseViewModel : ModelBase
{
    /// <summary>
    /// The <see cref="CollectionViewSource"/> of the key control.
    /// </summary>
    private readonly CollectionViewSource keyDataGridCollectionViewSource;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyFilterBaseViewModel"/> class.
    /// </summary>
    /// <param name="keyDataGridCVS"></param>
    protected KeyFilterBaseViewModel(CollectionViewSource keyDataGridCVS) => keyDataGridCollectionViewSource = keyDataGridCVS;

    /// <summary>
    /// Method to filter the key data grid when the user changes the filter.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected abstract void FilterByKeyValue(object sender, FilterEventArgs e);

    /// <summary>
    /// Method to clear the filter and filter the key data grid anew.
    /// </summary>
    public void ChangeFilter()
    {
        // Removing before adding keeps exactly one subscription per filter, and re-adding the
        // handler makes the view evaluate the filter again.
        keyDataGridCollectionViewSource.Filter -= FilterByKeyValue;
        keyDataGridCollectionViewSource.Filter += FilterByKeyValue;
    }
}
