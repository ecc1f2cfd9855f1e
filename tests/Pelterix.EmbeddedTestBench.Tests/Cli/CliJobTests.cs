/*
 * Runs each job of the command-line program through the parser built by MainClass.BuildParser,
 * with the console answers fed in on standard input and the output captured by a TestConsole. The
 * constructor registers the loader's step and hardware type providers and saves a fresh example
 * plan into a per-test temporary folder. Each test calls Run with answers and arguments, then
 * checks the exit code, the captured text, or the files the job wrote. Dispose puts back standard
 * input and the process-wide culture. Both are shared by the whole process, so the collection
 * turns off parallel runs.
 */
using System.CommandLine.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.CommandLine.Parsing;
using System.Globalization;
using Pelterix.EmbeddedTestBench.CLI.Helper;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.Cli;

/// <summary>
/// The jobs of the command-line program, each run through the parser that Main builds, with the
/// console answers given on standard input.
/// </summary>
[Collection(nameof(CliJobTests))]
public sealed class CliJobTests : IDisposable
{
    // Answers to the example plan: confirm the manual step, then serial number and voltage.
    private const string Answers = "\n4711\n3.3\n";

    /// <summary>
    /// One loader serves the parser, plan saving and results loading, so every plan is read with
    /// the same set of step and hardware types it was written with.
    /// </summary>
    private readonly IInternalPluginLoader loader = PluginLoaderProvider.GetPluginLoader();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own empty folder. Dispose
    /// deletes it.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("etb-cli").FullName;
    private readonly string plan;
    private readonly string output;
    /// <summary>
    /// Captured before any test replaces it, so Dispose can put the real standard input back.
    /// </summary>
    private readonly TextReader standardInput = Console.In;

    public CliJobTests()
    {
        // The providers are registered before the plan is saved, so the steps in the plan can
        // resolve their types.
        ServiceLocator.Set<ITestStepTypeProvider>(loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(loader.GetHardwareTypeProvider());
        plan = Path.Combine(folder, "core-steps.etbtpl");
        output = Path.Combine(folder, "out");
        // The saved plan has four steps, and its answers are those in Answers.
        CliExamples.SaveCoreStepsPlan(plan, loader);

        // ETB_EXAMPLES_DIR=<repo>/examples writes the shipped example plans.
        var examples = Environment.GetEnvironmentVariable("ETB_EXAMPLES_DIR");
        // This is set only when the example plans in the repository should be regenerated. Normal
        // test runs skip this block.
        if (!string.IsNullOrEmpty(examples))
        {
            CliExamples.SaveCoreStepsPlan(Path.Combine(Path.GetFullPath(examples), "core-steps.etbtpl"), loader);
            CliExamples.SaveSampleHardwarePlan(Path.Combine(Path.GetFullPath(examples), "sample-hardware.etbtpl"), "/dev/ttyUSB0", loader);
        }
    }

    public void Dispose()
    {
        // Run swaps Console.In for a StringReader, so leaving it swapped would feed stale answers
        // to the next test.
        Console.SetIn(standardInput);
        // The program sets the process-wide culture for the chosen language.
        CultureInfo.DefaultThreadCurrentCulture = null;
        CultureInfo.DefaultThreadCurrentUICulture = null;
        // The recursive delete also removes the output folder and any mapper or template files the
        // test wrote.
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Returns the exit code and everything written to the captured output and error streams.
    /// Answers come from Console.In, not from the TestConsole.
    /// </summary>
    private async Task<(int Code, string Out, string Error)> Run(string input, params string[] args)
    {
        Console.SetIn(new StringReader(input));
        var console = new TestConsole();
        // Parse errors and job results both come back as the exit code, so tests can compare the
        // code directly, for example 1 for a parse error and -1 or -2 for job failures.
        var code = await MainClass.BuildParser(loader).InvokeAsync(args, console);
        return (code, console.Out.ToString()!, console.Error.ToString()!);
    }

    private TestPlan LoadResults()
    {
        // Single() throws unless exactly one Results_ file is present. This holds because each
        // test writes into its own fresh output folder.
        var file = Directory.GetFiles(output, "Results_*.etbtpl").Single();
        using var reference = new OpenedItemReference<TestPlan>(file, loader);
        return reference.Load();
    }

    [Fact]
    public async Task Help_ListsTheCommands()
    {
        var (code, text, _) = await Run("", "--help");

        Assert.Equal(0, code);
        Assert.Contains("execute", text);
        Assert.Contains("exportHardwareMapper", text);
    }

    [Fact]
    public async Task Version_PrintsTheVersion()
    {
        var (code, text, _) = await Run("", "--version");

        Assert.Equal(0, code);
        Assert.Equal(VersionInfo.CurrentVersion.ToString(), text.Trim());
    }

    [Fact]
    public async Task Execute_SaveInputFile_WritesPlanWithResults()
    {
        // The empty first line confirms the manual step. 4711 and 3.3 then answer the serial
        // number and voltage prompts, and -lang 2 gives the English messages.
        var (code, text, error) = await Run(Answers, "execute", "-t", plan, "-o", output, "--ExportAs", "SaveInputFileToOutputFolder", "-lang", "2");

        Assert.True(code == 0, text + error);
        // Goes to the first run of the first test case of the first specification run of the first
        // executable element. The example plan has exactly one of each.
        var steps = ((TestCaseExecutionRun)LoadResults().ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[0].TestCaseExecutionRuns[0]).TestSteps;
        Assert.All(steps, step => Assert.Equal(TestExecutionState.Passed, step.State));
        // The fourth step is the one that requests values. Its first value is the integer that
        // received 4711.
        var values = ((RequestValuesTestStepType)steps[3].TestStep.StepTypeObject).RequestableValues;
        Assert.Equal(4711, ((IntegerRequestableValue)values[0]).RequestedValue);
    }

    [Fact]
    public async Task Execute_FastReport_WritesThePdfReport()
    {
        // The template and schema come from the repository's examples folder, which Examples()
        // resolves from this source file's path.
        var (code, text, error) = await Run(Answers, "execute", "-t", plan, "-o", output, "--ExportAs", "FastReport",
            "-frt", Path.Combine(Examples(), "report.frx"), "-xsd", Path.Combine(Examples(), "testplan.xsd"), "-lang", "2");

        Assert.True(code == 0, text + error);
        // Every PDF file starts with the bytes "%PDF", so this check shows that a real PDF was
        // written and not an empty or text file.
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(output, "export.pdf")));
        // The intermediate XML that feeds the report has to carry the answer typed on the console.
        Assert.Contains("4711", File.ReadAllText(Path.Combine(output, "testplan_tmp.xml")));
    }

    [Fact]
    public async Task Execute_JsonMapper_RunsOnTheMappedPort()
    {
        // The pair needs the socat tool on the machine. The program writes to PortName, and the
        // test reads from the other end.
        using var ports = new PtyPair(folder);
        var hardwarePlan = Path.Combine(folder, "sample-hardware.etbtpl");
        // The plan names a port path that does not exist. The Write step can pass only if the
        // mapper's port replaces it.
        CliExamples.SaveSampleHardwarePlan(hardwarePlan, Path.Combine(folder, "no-such-port"), loader);
        var mapper = Path.Combine(folder, "mapper.json");
        // With $$ the single braces are literal JSON, and only the {{...}} parts are interpolated.
        File.WriteAllText(mapper, $$"""[{"HardwareID":"{{HardwareId(hardwarePlan)}}","HardwareName":"Sample device","ComPortName":"{{ports.PortName}}"}]""");

        var (code, text, error) = await Run("", "execute", "-t", hardwarePlan, "-o", output, "-j", mapper, "--ExportAs", "SaveInputFileToOutputFolder", "-lang", "2");

        Assert.True(code == 0, text + error);
        Assert.Contains("Test step 2 of 3: Write - Passed", text);
        // What the Write step sent arrives at the device end as one line.
        Assert.Equal("Writing Test Data", ports.ReadLine());
    }

    [Fact]
    public async Task ExportHardwareMapper_WritesThePortsOfThePlan()
    {
        var hardwarePlan = Path.Combine(folder, "sample-hardware.etbtpl");
        CliExamples.SaveSampleHardwarePlan(hardwarePlan, "/dev/ttyUSB0", loader);
        var mapper = Path.Combine(folder, "out.json");

        var (code, text, error) = await Run("", "exportHardwareMapper", "-t", hardwarePlan, "-j", mapper);

        Assert.True(code == 0, text + error);
        // The expected text is the key and the value with a trailing comma, as in indented JSON.
        // The check depends on that layout, not only on the value.
        Assert.Contains($$"""
            "HardwareID": "{{HardwareId(hardwarePlan)}}",
            """.Trim(), File.ReadAllText(mapper));
        Assert.Contains("\"ComPortName\": \"/dev/ttyUSB0\"", File.ReadAllText(mapper));
    }

    [Fact]
    public async Task Execute_Language1_RunsThePlanWithTheConsoleAnswersInGerman()
    {
        // With -lang 1 the voltage has to be typed with a decimal comma, so "3,3" plays the part
        // that "3.3" plays in English.
        var (code, text, error) = await Run("\n4711\n3,3\n", "execute", "-t", plan, "-o", output, "-lang", "1");

        Assert.True(code == 0, text + error);
        Assert.Contains("Geladene Plugins:", text);
        Assert.Contains("Bitte die folgenden Werte eingeben:", text);
        Assert.Contains("Testschritt 4 von 4: Readings - Passed", text);
    }

    [Fact]
    public async Task Execute_WithoutPlan_IsAParseError()
    {
        // -t is required, so the parser rejects the command with exit code 1 and names the missing
        // option.
        var (code, _, error) = await Run("", "execute", "-o", output);

        Assert.Equal(1, code);
        Assert.Contains("--TestPlan", error);
    }

    [Fact]
    public async Task Execute_PlanDoesNotExist_ReturnsMinusOne()
    {
        var (code, text, _) = await Run("", "execute", "-t", Path.Combine(folder, "missing.etbtpl"), "-o", output, "-lang", "2");

        Assert.Equal(-1, code);
        Assert.Contains("The test plan file does not exist.", text);
    }

    [Fact]
    public async Task Execute_FastReportWithoutTemplate_ReturnsMinusOne()
    {
        // The report export is chosen without a -frt template path, and the job reports this with
        // -1.
        var (code, text, _) = await Run("", "execute", "-t", plan, "-o", output, "--ExportAs", "FastReport", "-lang", "2");

        Assert.Equal(-1, code);
        Assert.Contains("No FastReport template was provided.", text);
    }

    [Fact]
    public async Task Execute_FastReportTemplateNotFittingTheData_ReportsTheFailedExportAndReturnsMinusOne()
    {
        var template = Path.Combine(folder, "other.frx");
        // The template's table does not match the exported data. Running the plan succeeds, but
        // the export fails afterwards.
        File.WriteAllText(template, "<Report><Dictionary><XmlDataConnection /></Dictionary><Table Name=\"NoSuchTable\"><Column Name=\"A\" /></Table></Report>");

        var (code, text, error) = await Run(Answers, "execute", "-t", plan, "-o", output, "--ExportAs", "FastReport",
            "-frt", template, "-xsd", Path.Combine(Examples(), "testplan.xsd"), "-lang", "2");

        Assert.Equal(-1, code);
        Assert.Contains("The data source of the report template doesn't fit the exported data.", text);
        Assert.Contains("Export cancelled.", error);
        Assert.DoesNotContain("Export finished.", text);
    }

    [Fact]
    public async Task Execute_PlanOfAnotherMajorVersion_ReturnsMinusTwo()
    {
        // Lowers the major version stored in the plan file by one, so the program sees a plan from
        // an older major version. With major 5, for example, "<a:_Major>5<" becomes
        // "<a:_Major>4<".
        File.WriteAllText(plan, File.ReadAllText(plan).Replace($"<a:_Major>{VersionInfo.CurrentVersion.Major}<", $"<a:_Major>{VersionInfo.CurrentVersion.Major - 1}<"));

        var (code, _, error) = await Run("", "execute", "-t", plan, "-o", output, "-lang", "2");

        Assert.Equal(-2, code);
        Assert.Contains("older", error);
    }

    [Fact]
    public async Task Execute_InvalidMapperFile_IsReportedAndNotUsed()
    {
        var mapper = Path.Combine(folder, "mapper.json");
        // The mapper file is unreadable as JSON. The run still ends with 0, and only a notice is
        // printed.
        File.WriteAllText(mapper, "{ not json");

        var (code, text, error) = await Run(Answers, "execute", "-t", plan, "-o", output, "-j", mapper, "-lang", "2");

        Assert.True(code == 0, text + error);
        Assert.Contains("The JSON mapper file is invalid and is not used.", text);
    }

    [Fact]
    public async Task Execute_InputEndsBeforeTheAnswers_CancelsTheRun()
    {
        // The single newline confirms the manual step. Standard input then ends before the serial
        // number is asked for.
        var (code, _, error) = await Run("\n", "execute", "-t", plan, "-o", output, "-lang", "2");

        Assert.Equal(-1, code);
        Assert.Contains("The input has ended", error);
    }

    [Fact]
    public async Task Version_WithOtherArguments_IsAParseError()
    {
        // --version only works on its own, so combined with a command it is a parse error.
        var (code, _, error) = await Run("", "execute", "-t", plan, "-o", output, "--version");

        Assert.Equal(1, code);
        Assert.Contains("--version", error);
    }

    private Guid HardwareId(string planPath)
    {
        using var reference = new OpenedItemReference<TestPlan>(planPath, loader);
        // The mapper is keyed by the ID of the first hardware type the plan references. The sample
        // plan references one device.
        return reference.Load().GetReferencedHardwareTypes().First().HardwareContainer.ID;
    }

    /// <summary>
    /// CallerFilePath supplies this file's path at compile time. From .../Cli, three levels up is
    /// the repository root, so the result is &lt;repo&gt;/examples.
    /// </summary>
    private static string Examples([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file)!, "..", "..", "..", "examples"));

    /// <summary>
    /// A socat pty pair: the program opens <see cref="PortName"/>, the test reads the device end.
    /// </summary>
    private sealed class PtyPair : IDisposable
    {
        private readonly Process socat;
        /// <summary>
        /// Reads the device end of the pair. The program writes to the other end.
        /// </summary>
        private readonly StreamReader device;

        public string PortName { get; }

        public PtyPair(string folder)
        {
            PortName = Path.Combine(folder, "ttyETB");
            var devicePath = Path.Combine(folder, "ttyDEV");
            // socat links two pseudo-terminals. raw and echo=0 pass the bytes through unchanged
            // and send nothing back to the writer.
            socat = Process.Start("socat", $"pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={devicePath}");
            // Waits up to 100 × 50 ms = 5 s for socat to create both links. If a link is still
            // missing, the open below throws.
            for (var i = 0; i < 100 && !(File.Exists(PortName) && File.Exists(devicePath)); i++) Thread.Sleep(50);
            device = new StreamReader(new FileStream(devicePath, FileMode.Open, FileAccess.Read));
        }

        /// <summary>The first line the program wrote, or null after five seconds without one.</summary>
        public string? ReadLine()
        {
            // ReadLine blocks, so it runs on a task that can be waited on with a time limit.
            var line = Task.Run(device.ReadLine);
            return line.Wait(5000) ? line.Result : null;
        }

        public void Dispose()
        {
            // socat is stopped and waited for before the reader is closed.
            socat.Kill();
            socat.WaitForExit();
            device.Dispose();
        }
    }
}

/// <summary>
/// The program sets standard input and the process-wide culture, so its tests run alone.
/// </summary>
[CollectionDefinition(nameof(CliJobTests), DisableParallelization = true)]
public sealed class CliJobTestsCollection
{
}
