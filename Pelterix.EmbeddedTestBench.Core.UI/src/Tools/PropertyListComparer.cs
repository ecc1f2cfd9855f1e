using System.Collections;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tools;

/// <summary>
/// Sorts the rows of a list view by the value of one property, as text, in the given direction;
/// rows without the property sort first.
/// </summary>
public abstract class PropertyListComparer : IComparer
{
    private readonly string propertyName;
    private readonly ListSortDirection direction;

    protected PropertyListComparer(string propertyName, ListSortDirection direction)
    {
        this.propertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
        this.direction = direction;
    }

    public int Compare(object? x, object? y)
    {
        var result = string.Compare(GetText(x), GetText(y), StringComparison.CurrentCultureIgnoreCase);
        return direction == ListSortDirection.Ascending ? result : -result;
    }

    private string GetText(object? item)
    {
        var value = item?.GetType().GetProperty(propertyName)?.GetValue(item);
        return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
    }
}

/// <summary>
/// Sorts the test steps of a test case by a column.
/// </summary>
public sealed class KvpKeyTestStepListComparer : PropertyListComparer
{
    public KvpKeyTestStepListComparer(string propertyName, ListSortDirection direction)
        : base(propertyName, direction)
    {
    }
}

/// <summary>
/// Sorts the test cases of a test specification by a column.
/// </summary>
public sealed class KvpKeyTestCaseListComparer : PropertyListComparer
{
    public KvpKeyTestCaseListComparer(string propertyName, ListSortDirection direction)
        : base(propertyName, direction)
    {
    }
}

/// <summary>
/// Sorts keys by a column.
/// </summary>
public sealed class IKeyComparer : PropertyListComparer
{
    public IKeyComparer(string propertyName, ListSortDirection direction)
        : base(propertyName, direction)
    {
    }
}
