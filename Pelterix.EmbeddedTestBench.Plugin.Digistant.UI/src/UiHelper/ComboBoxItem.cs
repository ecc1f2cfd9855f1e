namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.UiHelper;

/// <summary>
/// An entry of a combo box: the value it stands for and the text shown for it. The combo boxes
/// select by <see cref="Value"/> and display <see cref="DisplayName"/>.
/// </summary>
/// <typeparam name="T">Type of the value.</typeparam>
public sealed class ComboBoxItem<T>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ComboBoxItem{T}"/> class.
    /// </summary>
    /// <param name="value">The value the entry stands for.</param>
    /// <param name="displayName">The text shown for the entry.</param>
    public ComboBoxItem(T value, string displayName)
    {
        Value = value;
        DisplayName = displayName;
    }

    /// <summary>
    /// Gets the value the entry stands for.
    /// </summary>
    public T Value { get; }

    /// <summary>
    /// Gets the text shown for the entry.
    /// </summary>
    public string DisplayName { get; }

    /// <inheritdoc />
    public override string ToString() => DisplayName;
}
