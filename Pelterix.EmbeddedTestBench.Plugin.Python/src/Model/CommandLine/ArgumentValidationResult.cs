namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.CommandLine;

/// <summary>
/// Result of validating a given value with a validation function.
/// </summary>
internal sealed class ArgumentValidationResult : IArgumentValidationResult
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ArgumentValidationResult"/> class.
    /// </summary>
    public ArgumentValidationResult()
    {
        this.IsValid = true;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ArgumentValidationResult"/> class.
    /// </summary>
    /// <param name="validationMessage">Validation message if the validation was not successful.</param>
    public ArgumentValidationResult([Localizable(true)] string validationMessage)
    {
        this.IsValid = false;
        this.ValidationMessage = validationMessage;
    }

    /// <summary>
    /// Gets if the validation was successful.
    /// </summary>
    public bool IsValid { get; }

    /// <summary>
    /// Gets the message of the validation.
    /// </summary>
    public string? ValidationMessage { get; }
}
