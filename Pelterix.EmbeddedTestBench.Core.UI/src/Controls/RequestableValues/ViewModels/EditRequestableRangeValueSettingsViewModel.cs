/*
 * Holds editable copies of a requestable value's settings and writes them back when Apply is
 * called. The constructor copies the name, the description and, for numeric values, the minimum
 * and maximum. Setting a property changes only the copy, so the value stays untouched until Apply.
 * The integer and double editors add the range, while the DateTime editor keeps only the name and
 * the description.
 */
using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues.ViewModels;

/// <summary>
/// Settings of a numeric requestable value: name, description and the allowed range.
/// </summary>
public class EditRequestableRangeValueSettingsViewModel<T> : EditRequestableValueSettingsViewModel<T>
    where T : IComparable<T>, IEquatable<T>
{
    /// <summary>
    /// A copy of the value's lower bound; it is not compared with Maximum here.
    /// </summary>
    public T Minimum { get; set; }

    public T Maximum { get; set; }

    public EditRequestableRangeValueSettingsViewModel(RequestableValue<T> requestableValue)
        : base(requestableValue)
    {
        // The base constructor has already copied the name and the description, and it throws on a
        // null value before these lines run.
        Minimum = requestableValue.MinimumValue;
        Maximum = requestableValue.MaximumValue;
    }

    public override void Apply()
    {
        // The name and the description are written first, so if base.Apply throws, the range is
        // not written.
        base.Apply();
        RequestableValue.MinimumValue = Minimum;
        RequestableValue.MaximumValue = Maximum;
    }
}

public sealed class EditRequestableIntegerValueSettingsViewModel : EditRequestableRangeValueSettingsViewModel<int>
{
    public EditRequestableIntegerValueSettingsViewModel(IntegerRequestableValue requestableValue)
        : base(requestableValue)
    {
    }
}

public sealed class EditRequestableDoubleValueSettingsViewModel : EditRequestableRangeValueSettingsViewModel<double>
{
    public EditRequestableDoubleValueSettingsViewModel(DoubleRequestableValue requestableValue)
        : base(requestableValue)
    {
    }
}

/// <summary>
/// This derives from the plain settings editor instead of the range one, so a DateTime value is
/// edited without minimum or maximum.
/// </summary>
public sealed class EditRequestableDateTimeValueSettingsViewModel : EditRequestableValueSettingsViewModel<DateTime>
{
    public EditRequestableDateTimeValueSettingsViewModel(DateTimeRequestableValue requestableValue)
        : base(requestableValue)
    {
    }
}
