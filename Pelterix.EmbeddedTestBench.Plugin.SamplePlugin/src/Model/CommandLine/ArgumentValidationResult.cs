using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.CommandLine;

/// <summary>
/// A parameterless construction means success with a null ValidationMessage; supplying a message
/// always marks the result invalid.
/// </summary>
internal sealed class ArgumentValidationResult : IArgumentValidationResult
{
    public ArgumentValidationResult()
    {
        IsValid = true;
    }

    public ArgumentValidationResult([Localizable(true)] string validationMessage)
    {
        IsValid = false;
        ValidationMessage = validationMessage;
    }

    public bool IsValid { get; }

    public string ValidationMessage { get; }
}
