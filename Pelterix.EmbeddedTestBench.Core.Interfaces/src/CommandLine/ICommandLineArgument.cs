/*
 * Contract for a command-line argument that carries a string value, which is checked by
 * ValidateArgumentValue and then run with ExecuteArgument against the plugins' settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

public interface ICommandLineArgument
{
    string Name { get; }
    [Localizable(true)]
    string Description { get; }
    bool IsRequired { get; }
    IReadOnlyCollection<string> AdditionalAliases { get; }

    IArgumentValidationResult ValidateArgumentValue(string argumentValue);
    Task ExecuteArgument(string argumentValue, IReadOnlyList<IPluginSettings> pluginSettings);
}
