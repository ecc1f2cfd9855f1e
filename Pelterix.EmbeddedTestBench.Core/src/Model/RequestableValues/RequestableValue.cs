using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

/// <summary>
/// Base class that represents e.g. an interpretable value of a key.
/// </summary>
/// <typeparam name="T">The type of the requested raw value.</typeparam>
[DataContract(IsReference = true)]
public abstract class RequestableValue<T> : IRequestableValue, IXmlExportable, INotifyPropertyChanged, ICanBeDirty, IDeepCopyable<IRequestableValue>
    where T : IComparable<T>, IEquatable<T>
{
    /// <summary>
    /// The display name.
    /// </summary>
    private string displayName;

    /// <summary>
    /// The desription.
    /// </summary>
    private string description;

    /// <summary>
    /// The requested value.
    /// </summary>
    private T requestedValue;

    /// <summary>
    /// The minimum value.
    /// </summary>
    private T minimumValue;

    /// <summary>
    /// The maximum value.
    /// </summary>
    private T maximumValue;

    /// <summary>
    /// Occurs when property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets the format for the default error message that is shown to the user to inform
    /// that the parsing of the raw value is not possible.
    /// </summary>
    [Localizable(true)]
    protected abstract string CannotParseErrorMessageFormat { get; }

    /// <inheritdoc />
    public bool IsDirty { get; private set; }

    /// <inheritdoc />
    [DataMember]
    public string DisplayName
    {
        get
        {
            return displayName;
        }

        set
        {
            ArgumentNullException.ThrowIfNull(value);

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
            }

            displayName = value;
            SetDirty();
            InvokePropertyChanged(nameof(DisplayName));
        }
    }

    /// <inheritdoc />
    public virtual string DataType
    {
        get { return string.Empty; }
    }

    /// <inheritdoc />
    [DataMember]
    public string Description
    {
        get
        {
            return description;
        }

        set
        {
            description = value;
            SetDirty();
            InvokePropertyChanged(nameof(Description));
        }
    }

    /// <inheritdoc />
    [DataMember(EmitDefaultValue = false)]
    public T RequestedValue
    {
        get
        {
            return requestedValue;
        }

        set
        {
            // Setting the same value again raises no events and leaves the dirty state unchanged.
            if (!Equals(requestedValue, value))
            {
                // The range check runs before any field changes, so a rejected value leaves the
                // old value in place.
                var outOfRangeResult = EnsureValueIsInRange(value);
                if (!string.IsNullOrEmpty(outOfRangeResult))
                {
                    throw new ArgumentException(outOfRangeResult);
                }

                var validationResult = ValidateValue(value);
                if (!string.IsNullOrEmpty(validationResult))
                {
                    // An unexpected behaviour here is worth an exception,
                    // because all valid values are checkable before.
                    throw new ArgumentException(validationResult);
                }

                requestedValue = value;
                SetDirty();
                InvokePropertyChanged(nameof(RequestedValue));
            }
        }
    }

    /// <inheritdoc />
    [DataMember]
    public T MinimumValue
    {
        get
        {
            return minimumValue;
        }

        set
        {
            // Changing a limit does not check it against the other limit, so a minimum above the
            // maximum is accepted.
            if (!Equals(minimumValue, value))
            {
                minimumValue = value;
                SetDirty();
                InvokePropertyChanged(nameof(MinimumValue));

                // The requested value is clamped here by writing the field directly, which skips
                // ValidateValue; e.g. with value 5 and a new minimum of 10, the value becomes 10.
                if (!string.IsNullOrEmpty(EnsureValueIsInRange(requestedValue)))
                {
                    // If the old requested value is out of the new range,
                    // use the new minimum value for the requested value.
                    this.requestedValue = minimumValue;
                    InvokePropertyChanged(nameof(RequestedValue));
                }
            }
        }
    }

    /// <inheritdoc />
    [DataMember]
    public T MaximumValue
    {
        get
        {
            return maximumValue;
        }

        set
        {
            if (!Equals(maximumValue, value))
            {
                maximumValue = value;
                SetDirty();
                InvokePropertyChanged(nameof(MaximumValue));

                // As with the minimum, an out-of-range value is moved onto the new maximum; e.g.
                // value 50 with a new maximum of 20 becomes 20.
                if (!string.IsNullOrEmpty(EnsureValueIsInRange(requestedValue)))
                {
                    // If the old requested value is out of the new range,
                    // use the new maximum value for the requested value.
                    this.requestedValue = maximumValue;
                    InvokePropertyChanged(nameof(RequestedValue));
                }
            }
        }
    }

    /// <inheritdoc/>
    public virtual string DefaultValueDescriptionText => null;

    /// <inheritdoc />
    public virtual bool UseMinimum
    {
        get { return false; }
    }

    /// <inheritdoc />
    public virtual bool UseMaximum
    {
        get { return false; }
    }

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    /// <summary>
    /// Initializes a new instance of the <see cref="RequestableValue{T}" /> class.
    /// </summary>
    /// <param name="displayName">The display name. Must not be null or whitespace.</param>
    protected RequestableValue(string displayName)
        : this(displayName, default(T), default(T))
    {
    }
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

    /// <summary>
    /// Initializes a new instance of the <see cref="RequestableValue{T}" /> class.
    /// </summary>
    /// <param name="displayName">The display name. Must not be null or whitespace.</param>
    /// <param name="minimumValue">The minimum value.</param>
    /// <param name="maximumValue">The maximum value.</param>
    protected RequestableValue(string displayName, T minimumValue, T maximumValue)
    {
        // A null name is rejected first so it gets ArgumentNullException rather than the
        // blank-name ArgumentException.
        ArgumentNullException.ThrowIfNull(displayName);

        if (string.IsNullOrWhiteSpace(displayName))
        {
            throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
        }

        this.displayName = displayName;
        this.minimumValue = minimumValue;
        this.maximumValue = maximumValue;

        // A new instance always starts dirty, so it counts as unsaved until RemoveDirtyState is
        // called.
        IsDirty = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RequestableValue{T}" /> class.
    /// </summary>
    /// <param name="requestableValue">The <see cref="RequestableValue{T}"/> to copy from.</param>
    protected RequestableValue(RequestableValue<T> requestableValue)
    {
        // Fields are copied directly so no setter throws and no events fire; IsDirty keeps its
        // default of false.
        displayName = requestableValue.displayName;
        description = requestableValue.description;
        requestedValue = requestableValue.requestedValue;
        minimumValue = requestableValue.minimumValue;
        maximumValue = requestableValue.maximumValue;
    }

    /// <inheritdoc />
    /// <param name="value">The <see cref="string"/> representation of the raw value that shall be checked.</param>
    [return: Localizable(true)]
    public string Validate(string value)
    {
        // Validate reports problems as a message and never throws, while SetValue applies the same
        // checks but throws.
        if (TryParseValue(value, out var parsedValue))
        {
            var outOfRangeResult = EnsureValueIsInRange(parsedValue);
            if (!string.IsNullOrEmpty(outOfRangeResult))
            {
                return outOfRangeResult;
            }
            return ValidateValue(parsedValue);
        }
        else if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(DefaultValueDescriptionText))
        {
            // If a default description is given, empty values are allowed
            return null;
        }

        return string.Format(Thread.CurrentThread.CurrentCulture, CannotParseErrorMessageFormat, value);
    }

    /// <inheritdoc />
    /// <param name="value">The <see cref="string"/> representation of the raw value that shall be set.</param>
    public void SetValue(string value)
    {
        if (TryParseValue(value, out var parsedValue))
        {
            var outOfRangeResult = EnsureValueIsInRange(parsedValue);
            if (!string.IsNullOrEmpty(outOfRangeResult))
            {
                throw new ArgumentException(outOfRangeResult, nameof(value));
            }

            var validationResult = ValidateValue(parsedValue);
            if (!string.IsNullOrEmpty(validationResult))
            {
                // An unexpected behaviour here is worth an exception,
                // because all valid values are checkable before.
                throw new ArgumentException(validationResult, nameof(value));
            }

            this.requestedValue = parsedValue;
            SetDirty();
            InvokePropertyChanged(nameof(RequestedValue));
        }
        else if (!string.IsNullOrEmpty(DefaultValueDescriptionText) && string.IsNullOrEmpty(value))
        {
            ResetToDefaultValue();
        }
        else
        {
            throw new ArgumentException(string.Format(Thread.CurrentThread.CurrentCulture, CannotParseErrorMessageFormat, value), nameof(value));
        }
    }

    /// <inheritdoc />
    /// <remarks>
    /// For the <see cref="RequestableValue{T}"/> the value will be set to its default value:
    /// <list type="table">
    ///     <item>
    /// <term><see cref="int"/></term>
    /// <description>0</description>
    /// </item>
    /// <item>
    /// <term><see cref="double"/></term>
    /// <description>0</description>
    /// </item>
    /// <item>
    /// <term><see cref="bool"/></term>
    /// <description><see langword="false"/>
    /// </description></item>
    /// <item>
    /// <term><see cref="DateTime"/></term>
    /// <description><see cref="DateTime.Now" /></description>
    /// </item>
    /// <item>
    /// <term>All other types</term>
    /// <description><see langword="default"/>
    /// </description></item>
    /// </list>
    /// </remarks>
    public virtual void ResetToDefaultValue()
    {
        // The base reset writes the field directly, so no change event is raised and the dirty
        // state stays as it was.
        requestedValue = default;
    }

    public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters,
        IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider, nameof(decider));
        ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));

        cancellationToken.ThrowIfCancellationRequested();

        StringBuilder sb = new();

        // The invariant culture keeps formatting fixed, but the captions themselves come from
        // localized resources.
        string pattern = "{0}: {1}" + Environment.NewLine;

        _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
            StringLUT.ExportCaption_Name, DisplayName);
        _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
            StringLUT.ExportCaption_DataType, DataType);
        _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
            StringLUT.ExportCaption_Description, Description);
        // Limits appear only when in use, so unset infinite or extreme bounds are left out of the
        // export.
        if (UseMinimum)
        {
            _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
                StringLUT.ExportCaption_Minimum, MinimumValue);
        }
        if (UseMaximum)
        {
            _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
                StringLUT.ExportCaption_Maximum, MaximumValue);
        }
        // The entered value is written only for test plan exports.
        if (decider.CurrentExportType == ExportType.TestPlan)
        {
            _ = sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, pattern,
                StringLUT.ExportCaption_ValueEntered, RequestedValue);
        }

        exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(RequestedValue),
            StringLUT.ExportCaption_RequestedValue, sb.ToString(), cancellationToken);
    }

    /// <summary>
    /// Calls the method to indicate changed properties to the NotifiyOfPropertyChange class.
    /// </summary>
    /// <param name="propertyName">Name of changed peoperty.</param>
    protected void InvokePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Marks the <see cref="RequestableValue{T}"/> as modified.
    /// </summary>
    public void SetDirty()
    {
        // The IsDirty change event is raised even when the flag was already true.
        IsDirty = true;
        InvokePropertyChanged(nameof(IsDirty));
    }

    /// <summary>
    /// Marks the <see cref="RequestableValue{T}"/> as unmodified.
    /// </summary>
    public void RemoveDirtyState()
    {
        IsDirty = false;
        InvokePropertyChanged(nameof(IsDirty));
    }

    /// <summary>
    /// Tries the parse the value from the <see langword="string" />.
    /// </summary>
    /// <param name="userValue">The user value that shall be parsed.</param>
    /// <param name="parsedValue">The parsed value. Is <see langword="null" /> if the value could not be parsed.</param>
    /// <returns>The parsing was succeeded.</returns>
    protected abstract bool TryParseValue(string userValue, [NotNullWhen(true)] out T parsedValue);

    /// <summary>
    /// Checks if the <paramref name="value"/> is in range <see cref="MinimumValue"/> and <see cref="MaximumValue"/>.
    /// </summary>
    /// <param name="value">The raw value that shall be checked.</param>
    /// <returns>Returns a localized error message if the <paramref name="value"/> is out of range or <see langword="null"/> if not.</returns>
    [return: Localizable(true)]
    private string EnsureValueIsInRange(T value)
    {
        // Null values have no range to check; for the value types used here this branch is never
        // taken.
        if (value is null)
        {
            return null;
        }

        // UseMinimum is checked as well, so a stored but unused limit is ignored.
        if (minimumValue is not null && UseMinimum && minimumValue.CompareTo(value) > 0)
        {
            return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.RequestableValueProvidedValueBelowMinimumFormat, value, minimumValue);
        }
        if (maximumValue is not null && UseMaximum && maximumValue.CompareTo(value) < 0)
        {
            return string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.RequestableValueProvidedValueAboveMaximumFormat, value, maximumValue);
        }
        return null;
    }

    /// <summary>
    /// Checks whether the raw value is valid with the rules defined in derived class.
    /// </summary>
    /// <param name="value">The raw value that shall be checked.</param>
    /// <returns>Returns a message if the value is invalid or <see langword="null"/> if the value is valid.</returns>
    /// <remarks>
    /// This method does not check whether the <paramref name="value"/> is inside the min-max-range.
    /// </remarks>
    [return: Localizable(true)]
    protected virtual string ValidateValue(T value)
    {
        return null;
    }

    /// <inheritdoc/>
    protected virtual IEnumerable<XElement> ExportAdditionalValidationProperties(
        ICollection<KeyValuePair<string, string>> parameters,
        XNamespace targetNamespace,
        IExportElementDecider decider,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested(); // This method provides no extra values apart from the generic
                                                          // RequestableValue.WriteTo
        return Enumerable.Empty<XElement>();
    }

    /// <summary>
    /// Each subclass returns its own copy, which is reached through its private copy constructor.
    /// </summary>
    public abstract IRequestableValue CreateDeepCopy();
}
