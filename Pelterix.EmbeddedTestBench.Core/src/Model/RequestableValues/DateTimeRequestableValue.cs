using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

/// <summary>
/// Class that represents a requestable value with a <see cref="DateTime"/> value.
/// </summary>
/// <remarks>
/// Implements the <see cref="RequestableValue{T}"/> class.
/// </remarks>
[DataContract(IsReference = true)]
public sealed class DateTimeRequestableValue : RequestableValue<DateTime>
{
    /// <inheritdoc/>
    [Localizable(true)]
    protected override string CannotParseErrorMessageFormat
    {
        get
        {
            return ExceptionMessages.RequestableValueCannotParseToDateTime;
        }
    }

    /// <inheritdoc/>
    public override string DataType
    {
        get { return StringLUT.RequestableValueDateTime; }
    }

    /// <inheritdoc/>
    public override string DefaultValueDescriptionText
    {
        get { return StringLUT.RequestableValueDateTimeDefaultText; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeRequestableValue" /> class.
    /// </summary>
    public DateTimeRequestableValue()
        : base(StringLUT.RequestableValueNewDateTime, DateTime.MinValue, DateTime.MaxValue)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DateTimeRequestableValue" /> class. Copy constructor.
    /// </summary>
    /// <param name="dateTimeRequestableValue">A <see cref="DateTimeRequestableValue"/> to copy from.</param>
    private DateTimeRequestableValue(DateTimeRequestableValue dateTimeRequestableValue)
        : base(dateTimeRequestableValue)
    {
    }

    /// <inheritdoc/>
    protected override bool TryParseValue(string userValue, [NotNullWhen(true)] out DateTime parsedValue)
    {
        // Parsing follows the current thread culture, so the same text can give different dates on
        // machines with other regional settings; surrounding white space is accepted.
        return DateTime.TryParse(userValue, Thread.CurrentThread.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsedValue);
    }

    /// <inheritdoc />
    public override DateTimeRequestableValue CreateDeepCopy()
    {
        // The copy takes over name, description, value and limits, but the event subscribers and
        // dirty state stay behind.
        return new DateTimeRequestableValue(this);
    }

    /// <inheritdoc/>
    /// <remarks>
    /// For the <see cref="DateTimeRequestableValue"/> the value will be set to
    /// the current date and time (<see cref="DateTime.Now" />).
    /// </remarks>
    public override void ResetToDefaultValue()
    {
        // This goes through the RequestedValue setter, so the current time is still checked
        // against the minimum and maximum and throws if it lies outside them.
        RequestedValue = DateTime.Now;
    }
}
