using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

/// <summary>
/// Class that represents a requestable value with a <see cref="double"/> value.
/// </summary>
/// <remarks>
/// Implements the <see cref="RequestableValue{T}"/> class.
/// </remarks>
[DataContract(IsReference = true)]
public sealed class DoubleRequestableValue : RequestableValue<double>
{
    /// <inheritdoc/>
    [Localizable(true)]
    protected override string CannotParseErrorMessageFormat
    {
        get
        {
            return ExceptionMessages.RequestableValueCannotParseToDouble;
        }
    }

    /// <inheritdoc/>
    public override string DataType
    {
        get { return StringLUT.RequestableValueDouble; }
    }

    /// <inheritdoc/>
    public override bool UseMinimum
    {
        // Negative infinity stands for "no minimum", so any finite minimum turns the lower check
        // on.
        get { return !double.IsNegativeInfinity(MinimumValue); }
    }

    /// <inheritdoc/>
    public override bool UseMaximum
    {
        // Positive infinity stands for "no maximum"; a finite maximum turns the upper check on.
        get { return !double.IsPositiveInfinity(MaximumValue); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleRequestableValue" /> class.
    /// </summary>
    public DoubleRequestableValue()
        : base(StringLUT.RequestableValueNewDouble, double.NegativeInfinity, double.PositiveInfinity)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleRequestableValue" /> class. Copy constructor.
    /// </summary>
    /// <param name="doubleRequestableValue">A <see cref="DoubleRequestableValue"/> to copy from.</param>
    private DoubleRequestableValue(DoubleRequestableValue doubleRequestableValue)
        : base(doubleRequestableValue)
    {
    }

    /// <inheritdoc />
    protected override bool TryParseValue(string userValue, [NotNullWhen(true)] out double parsedValue)
    {
        // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
        // separator, so "1,000" fails where the culture uses the comma for thousands.
        return double.TryParse(userValue, NumberStyles.Float, Thread.CurrentThread.CurrentCulture, out parsedValue);
    }

    /// <inheritdoc />
    public override DoubleRequestableValue CreateDeepCopy()
    {
        return new DoubleRequestableValue(this);
    }
}
