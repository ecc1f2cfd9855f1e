using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using System;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Filter;

/// <summary>
/// Text filter that applies typed text only when SetFilter runs, except that clearing the box
/// applies at once.
/// </summary>
public sealed class KeyStringPropertyFilterViewModel : KeyFilterBaseViewModel
{
    #region Fields

    /// <summary>
    /// The text inside the filter text box.
    /// </summary>
    private string textBoxString;

    /// <summary>
    /// The <see cref="string"/> that is used for filtering.
    /// </summary>
    private string filterString;

    /// <summary>
    /// A <see cref="bool"/> to store whether the text string has a value.
    /// </summary>
    private bool tbTextHasValue;

    /// <summary>
    /// A <see cref="bool"/> to store whether the filter needs updating.
    /// </summary>
    private bool filterNeedsUpdate;
    #endregion Fields

    #region Properties

    /// <summary>
    /// The string that is used to display filter text to the user.
    /// </summary>
    public string TextBoxString
    {
        get => textBoxString;
        set
        {
            SetProperty(ref textBoxString, value);
            // Empty or whitespace text clears the filter immediately; other text only marks the
            // filter as out of date until SetFilter is called.
            if (string.IsNullOrWhiteSpace(textBoxString))
            {
                TbTextHasValue = false;
                SetFilter();
            }
            else
            {
                TbTextHasValue = true;
                // For example, with "abc" applied, typing "abcd" sets FilterNeedsUpdate to true,
                // and retyping "abc" sets it back to false.
                FilterNeedsUpdate = textBoxString != filterString;
            }
        }
    }

    /// <summary>
    /// Public bool that is used to display text inside the text box.
    /// </summary>
    public bool TbTextHasValue
    {
        get => tbTextHasValue;
        private set => SetProperty(ref tbTextHasValue, value);
    }

    /// <summary>
    /// Public bool that tells whether the filter needs updating.
    /// </summary>
    public bool FilterNeedsUpdate
    {
        get => filterNeedsUpdate;
        private set => SetProperty(ref filterNeedsUpdate, value);
    }

    /// <summary>
    /// The method that is used to evaluate the filter. Each derived instance will provide a function that compares a value in a <see cref="IKey"/> instance with the filter String.
    /// </summary>
    private readonly Func<IKey, string, bool> filterMethod;
    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyStringPropertyFilterViewModel" /> class.
    /// </summary>
    /// <param name="keyDataGridCVS"></param>
    /// <param name="filterMeth"></param>
    public KeyStringPropertyFilterViewModel(CollectionViewSource keyDataGridCVS, Func<IKey, string, bool> filterMeth)
        : base(keyDataGridCVS)
    {
        filterString = string.Empty;
        tbTextHasValue = false;
        filterNeedsUpdate = false;
        filterMethod = filterMeth;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// An empty or whitespace filter string accepts every key.
    /// </summary>
    protected override void FilterByKeyValue(object sender, FilterEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(filterString))
        {
            return;
        }

        var key = e.Item as IKey;
        var filterResult = filterMethod.Invoke(key!, filterString);

        // The supplied function returns true for keys to hide, not keys to keep.
        if (filterResult)
        {
            e.Accepted = false;
        }
    }

    /// <summary>
    /// A method to use a string as the filter value and invoke an update to the DataGrid.
    /// </summary>
    internal void SetFilter()
    {
        filterString = TextBoxString;
        // Always false right after copying, which clears the pending-update flag.
        FilterNeedsUpdate = textBoxString != filterString;
        ChangeFilter();
    }


    /// <summary>
    /// Resets all filters to the default value.
    /// </summary>
    internal void ClearFilter()
    {
        // Setting empty text already calls SetFilter and ChangeFilter through the TextBoxString
        // setter; the filter is then applied again here.
        TextBoxString = string.Empty;
        ChangeFilter();
    }

    #endregion Methods
}
