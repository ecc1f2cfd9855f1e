using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues.ViewModels;

/// <summary>
/// Holds the settings of a requestable value while its settings window is open; <see cref="Apply" />
/// writes them back.
/// </summary>
public class EditRequestableValueSettingsViewModel<T>
    where T : IComparable<T>, IEquatable<T>
{
    private string displayName;

    protected RequestableValue<T> RequestableValue { get; }

    /// <summary>
    /// A blank name is refused as the value itself refuses it.
    /// </summary>
    public string DisplayName
    {
        get => displayName;
        set
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(Core.Resources.ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
            }

            displayName = value;
        }
    }

    public string Description { get; set; }

    public EditRequestableValueSettingsViewModel(RequestableValue<T> requestableValue)
    {
        RequestableValue = requestableValue ?? throw new ArgumentNullException(nameof(requestableValue));
        displayName = requestableValue.DisplayName;
        Description = requestableValue.Description;
    }

    public virtual void Apply()
    {
        RequestableValue.DisplayName = DisplayName;
        RequestableValue.Description = Description;
    }
}
