namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.CommandLine;

/// <summary>
/// Command line arguments and options provider for the Python plugin.
/// </summary>
internal sealed class PythonArgumentsOptionsProvider : ICliArgumentsOptionsProvider
{
    private readonly PythonExecutableArgument pythonExecutableArgument;

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonArgumentsOptionsProvider" /> class.
    /// </summary>
    public PythonArgumentsOptionsProvider()
    {
        // One argument instance is created per provider and returned on every call.
        this.pythonExecutableArgument = new PythonExecutableArgument();
    }

    /// <inheritdoc/>
    public IReadOnlyList<ICommandLineArgument> GetCommandLineArguments()
    {
        // This array contains exactly one argument. The array covariance allows it to be returned
        // as a list of ICommandLineArgument.
        return new PythonExecutableArgument[]
        {
            this.pythonExecutableArgument,
        };
    }

    /// <inheritdoc/>
    public IReadOnlyList<ICommandLineOption> GetCommandLineOptions()
    {
        // This plugin defines no command-line options.
        return Array.Empty<ICommandLineOption>();
    }
}
