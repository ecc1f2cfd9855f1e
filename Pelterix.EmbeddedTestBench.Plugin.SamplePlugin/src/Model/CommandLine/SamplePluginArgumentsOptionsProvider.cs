using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.CommandLine;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.CommandLine;

internal sealed class SamplePluginArgumentsOptionsProvider : ICliArgumentsOptionsProvider
{
    /// <summary>
    /// One argument instance is shared by every call; each GetCommandLineArguments call wraps it in
    /// a new array.
    /// </summary>
    private readonly SamplePluginExecutableArgument samplePluginExecutableArgument;

    public SamplePluginArgumentsOptionsProvider()
    {
        samplePluginExecutableArgument = new SamplePluginExecutableArgument();
    }

    public IReadOnlyList<ICommandLineArgument> GetCommandLineArguments()
    {
        return new[] { samplePluginExecutableArgument };
    }

    public IReadOnlyList<ICommandLineOption> GetCommandLineOptions()
    {
        // This extension adds no options.
        return Array.Empty<ICommandLineOption>();
    }
}
