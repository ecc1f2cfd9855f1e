using Pelterix.EmbeddedTestBench.Core.Tools;

using System;
using System.CommandLine;
using System.CommandLine.IO;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

/// <summary>
/// Reports errors on the standard error stream of the console.
/// </summary>
internal sealed class CliErrorReporter : IErrorReporter
{
    private readonly IConsole console;

    public CliErrorReporter(IConsole console)
    {
        this.console = console ?? throw new ArgumentNullException(nameof(console));
    }

    public void ReportError(string message) => console.Error.WriteLine(message);
}
