using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

/// <summary>
/// Class that represents a requestable value with an <see cref="int"/> value.
/// </summary>
/// <remarks>
/// Implements the <see cref="RequestableValue{T}"/> class.
/// </remarks>
[DataContract(IsReference = true)]
public sealed class IntegerRequestableValue : RequestableValue<int>
{
    /// <inheritdoc/>
    [Localizable(true)]
    protected override string CannotParseErrorMessageFormat
    {
        get
        {
            return ExceptionMessages.RequestableValueCannotParseToInt;
        }
    }

    /// <inheritdoc/>
    public override string DataType
    {
        get { return StringLUT.RequestableValueInt; }
    }

    /// <inheritdoc/>
    public override bool UseMinimum
    {
        // int.MinValue stands for "no minimum", so a minimum set to exactly int.MinValue is
        // treated as unset and never exported.
        get { return MinimumValue > int.MinValue; }
    }

    /// <inheritdoc/>
    public override bool UseMaximum
    {
        // Likewise int.MaxValue stands for "no maximum".
        get { return MaximumValue < int.MaxValue; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntegerRequestableValue" /> class.
    /// </summary>
    public IntegerRequestableValue()
        : base(StringLUT.RequestableValueNewInt, int.MinValue, int.MaxValue)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntegerRequestableValue" /> class. Copy constructor.
    /// </summary>
    /// <param name="integerRequestableValue">A <see cref="IntegerRequestableValue"/> to copy from.</param>
    private IntegerRequestableValue(IntegerRequestableValue integerRequestableValue)
        : base(integerRequestableValue)
    {
    }

    /// <inheritdoc />
    protected override bool TryParseValue(string userValue, [NotNullWhen(true)] out int parsedValue)
    {
        // Thousands separators are allowed, so in a culture with "," as group separator "1,234"
        // parses as 1234; decimals are rejected.
        return int.TryParse(userValue, NumberStyles.Integer | NumberStyles.AllowThousands, Thread.CurrentThread.CurrentCulture, out parsedValue);
    }

    /// <inheritdoc />
    public override IntegerRequestableValue CreateDeepCopy()
    {
        return new IntegerRequestableValue(this);
    }
}
