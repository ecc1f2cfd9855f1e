/*
 * Contract for a value-less command-line switch: it has the same name, alias and required metadata
 * as an argument, but runs with only the plugin settings list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

public interface ICommandLineOption
{
    string Name { get; }
    [Localizable(true)]
    string Description { get; }
    bool IsRequired { get; }
    IReadOnlyCollection<string> AdditionalAliases { get; }

    Task ExecuteOption(IReadOnlyList<IPluginSettings> pluginSettings);
}
