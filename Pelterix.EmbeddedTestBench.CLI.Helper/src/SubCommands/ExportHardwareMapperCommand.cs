/*
 * Registers the exportHardwareMapper subcommand, which loads a test plan and writes the hardware
 * COM-port mappers it references to a JSON file. The handler reads the test plan and JSON mapper
 * options shared by the root command and checks them. PerformMainExecution then loads the plan,
 * builds a list of distinct non-null mappers and serializes it with indentation. Each failure path
 * returns -1 and success returns 0.
 */
using Pelterix.EmbeddedTestBench.CLI.Helper;
using Pelterix.EmbeddedTestBench.CLI.Resources;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.IO;
using System.CommandLine.Parsing;
using System.Diagnostics;
using System.Text.Json;
namespace Pelterix.EmbeddedTestBench.CLI.Helper.SubCommands;

internal sealed class ExportHardwareMapperCommand : Command
{
    private readonly TestBenchRootCommand rootCommand;
    private readonly IInternalPluginLoader internalPluginLoader;

    /// <summary>
    /// Both dependencies are required. The option objects come from rootCommand, so parse results
    /// are looked up with the same instances that were registered.
    /// </summary>
    public ExportHardwareMapperCommand(TestBenchRootCommand rootCommand, IInternalPluginLoader internalPluginLoader)
        : base("exportHardwareMapper",
              Texts.CommandExportHardwareMapperDescription)
    {
        this.rootCommand = rootCommand ?? throw new ArgumentNullException(nameof(rootCommand));
        this.internalPluginLoader = internalPluginLoader ?? throw new ArgumentNullException(nameof(internalPluginLoader));

        // The handler binds ParseResult, IConsole and CancellationToken from the invocation, and
        // the token reaches the JSON write.
        Handler = CommandHandler.Create((ParseResult parseResult, IConsole console, CancellationToken cancellationToken) =>
        {
            return MainCommandHandler(parseResult, console, cancellationToken);
        });

        this.AddOption(rootCommand.TestPlanOption);
        this.AddOption(rootCommand.JsonMapperFileExportOption);
    }

    private async Task<int> MainCommandHandler(ParseResult parseResult, IConsole console, CancellationToken cancellationToken)
    {
        FileInfo? testPlanFileArgument = parseResult.ValueForOption(rootCommand.TestPlanOption);
        FileInfo? jsonMapperFileOption = parseResult.ValueForOption(rootCommand.JsonMapperFileExportOption);

        // The checks run in order and stop at the first problem, so a missing JSON target is
        // reported only once the test plan exists.
        if (testPlanFileArgument is null)
        {
            console.Out.WriteLine(Texts.TestPlanFileNotProvided);
            return -1;
        }
        if (!testPlanFileArgument.Exists)
        {
            console.Out.WriteLine(Texts.TestPlanDoesNotExist);
            return -1;
        }
        // The mapper file itself need not exist yet; whether it exists only decides the file mode
        // at write time.
        if (jsonMapperFileOption is null)
        {
            console.Out.WriteLine(Texts.MapperJsonFileExportNotProvided);
            return -1;
        }

        return await PerformMainExecution(testPlanFileArgument, jsonMapperFileOption, console, cancellationToken).ConfigureAwait(false);
    }

    private async Task<int> PerformMainExecution(FileInfo testPlanFile, FileInfo jsonMapperFile, IConsole console, CancellationToken cancellationToken)
    {
        string testPlanFullPath = testPlanFile.FullName;
        OpenedItemReference<TestPlan>? testPlanItem = null;
        TestPlan testPlan;
        // Only an InvalidDataException from loading is reported and turned into -1; other
        // exceptions propagate.
        try
        {
            testPlanItem = new OpenedItemReference<TestPlan>(testPlanFullPath, internalPluginLoader);
            testPlan = testPlanItem.Load();
        }
        catch (InvalidDataException invalidDataException)
        {
            Trace.TraceError(invalidDataException.ToString());
            console.Error.Write(invalidDataException.Message);
            return -1;
        }
        finally
        {
            // The reference is disposed in every case, including after a successful Load, before
            // testPlan is used further.
            testPlanItem?.Dispose();
        }

        // Each referenced hardware type yields a mapper or null. Nulls are dropped, and Distinct
        // uses the mapper type's equality, so two types producing equal mappers give one entry.
        List<HardwareComPortMapper> mapperList = new(
            testPlan.GetReferencedHardwareTypes().Select(
                (hardwareType) => hardwareType.CreateMapperIfAvailable()
                ).Cast<HardwareComPortMapper>().Where((mapper) => mapper is not null).Distinct());


        try
        {
            JsonSerializerOptions jsonOptions = new()
            {
                WriteIndented = true
            };

            // An existing file is truncated and overwritten, otherwise a new one is created;
            // FileShare.None keeps other handles out during the write.
            using (FileStream jsonFileStream = jsonMapperFile.Open(jsonMapperFile.Exists ? FileMode.Truncate : FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                await JsonSerializer.SerializeAsync(jsonFileStream, mapperList, jsonOptions, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (IOException ioException)
        {
            // An I/O failure is only traced and produces no console message.
            Trace.TraceError($"No export was possible: {ioException}");
            return -1;
        }
        catch (OperationCanceledException)
        {
            // Cancelling during the write deletes the target, so no partial JSON remains.
            jsonMapperFile.Delete();
            return -1;
        }
        console.Out.WriteLine(Texts.MapperExportFinished);

        return 0;
    }
}
