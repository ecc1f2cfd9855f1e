/*
 * Lets a plugin supply its value-taking command-line arguments and its value-less options as two
 * separate read-only lists.
 */
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

public interface ICliArgumentsOptionsProvider
{
    IReadOnlyList<ICommandLineArgument> GetCommandLineArguments();
    IReadOnlyList<ICommandLineOption> GetCommandLineOptions();
}
