/*
 * Result of checking a command-line argument value: a pass or fail flag plus a localizable
 * message.
 */
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

public interface IArgumentValidationResult
{
    public bool IsValid { get; }
    [Localizable(true)]
    public string ValidationMessage { get; }
}
