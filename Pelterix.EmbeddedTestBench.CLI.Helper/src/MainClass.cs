using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Tools;

using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Help;
using System.CommandLine.IO;
using System.CommandLine.Parsing;
using System.Linq;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

internal static class MainClass
{
    public static async Task<int> Main(string[] args)
    {
        var pluginLoader = PluginLoaderProvider.GetPluginLoader();

        // Registered before any test plan is loaded: the hardware of a loaded plan looks its type
        // up through these providers.
        ServiceLocator.Set<ITestStepTypeProvider>(pluginLoader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(pluginLoader.GetHardwareTypeProvider());

        return await BuildParser(pluginLoader).InvokeAsync(args).ConfigureAwait(false);
    }

    /// <summary>
    /// The root command owns the help and version aliases itself, so help and version are answered
    /// by a middleware here instead of UseHelp and UseVersionOption. Help comes before the parse
    /// errors, so "execute -h" shows help although required options are missing.
    /// </summary>
    internal static Parser BuildParser(IInternalPluginLoader pluginLoader)
    {
        var rootCommand = new TestBenchRootCommand(pluginLoader);

        return new CommandLineBuilder(rootCommand)
            .UseMiddleware(async (context, next) =>
            {
                var parseResult = context.ParseResult;
                if (parseResult.HasOption(rootCommand.HelpOption))
                {
                    new HelpBuilder(context.Console).Write(parseResult.CommandResult.Command);
                    return;
                }

                // A version given together with other arguments carries the error of its parse
                // hook; that error is then reported like any other parse error.
                if (parseResult.HasOption(rootCommand.VersionOption) &&
                    !parseResult.Errors.Any(error => error.SymbolResult?.Symbol == rootCommand.VersionOption || error.SymbolResult?.Parent?.Symbol == rootCommand.VersionOption))
                {
                    context.Console.Out.WriteLine(VersionInfo.CurrentVersion.ToString());
                    return;
                }

                await next(context).ConfigureAwait(false);
            })
            .UseParseErrorReporting()
            .UseExceptionHandler()
            .CancelOnProcessTermination()
            .Build();
    }
}
