using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;

/// <summary>
/// This class represents a requestable value which is shown as <see cref="DataType"/> String
/// in the user interface.
/// </summary>
[DataContract(IsReference = true)]
public sealed class BasicRequestableValue : RequestableValue<string>
{
    /// <summary>
    /// The format string for the error message which is shown if the given user value cannot be parsed. NOTE: Used by <see cref="TryParseValue"/> and <see cref="IRequestableValue.TryParseRequestedValue"/>
    /// </summary>
    protected override string CannotParseErrorMessageFormat => throw new InvalidOperationException();

    #region Properties

    /// <see cref="IRequestableValue.DataType"/>
    public override string DataType => StringLUT.RequestableValueString;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of the <see cref="BasicRequestableValue"/> class.
    /// </summary>
    public BasicRequestableValue() : base(StringLUT.RequestableValueNewString)
    {
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    private BasicRequestableValue(BasicRequestableValue basicRequestableValue) : base(basicRequestableValue)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Tries to parse the given user input string. NOTE: Used by <see cref="TryParseValue"/> and <see cref="IRequestableValue.TryParseRequestedValue"/>
    /// </summary>
    /// <param name="userValue">The user input to parse.</param>
    /// <param name="parsedValue">The parsed value if parsing was successful, otherwise some default value.</param>
    /// <returns>
    /// <see langword="true"/>: <paramref name="parsedValue"/> contains the parsed value, or <see langword="false"/>: <paramref name="userValue"/> could not be parsed.
    /// </returns>
    protected override bool TryParseValue(string userValue, [NotNullWhen(true)] out string parsedValue)
    {
        // Any input, including null which becomes empty text, is accepted, so parsing never fails.
        parsedValue = userValue ?? string.Empty;
        return true;
    }

    /// <see cref="IRequestableValue.CreateDeepCopy"/>
    public override BasicRequestableValue CreateDeepCopy()
    {
        // The copy constructor passes the source to the base class, which performs the copying.
        return new BasicRequestableValue(this);
    }

    /// <see cref="IRequestableValue.ResetToDefaultValue"/>
    public override void ResetToDefaultValue()
    {
        // Resets to empty text, not to the initial text given to the base constructor.
        RequestedValue = string.Empty;
    }

    #endregion
}
