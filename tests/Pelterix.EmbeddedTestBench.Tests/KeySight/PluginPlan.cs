using System.CommandLine.IO;
using System.CommandLine.Parsing;
using System.Diagnostics;
using System.Globalization;
using Pelterix.EmbeddedTestBench.CLI.Helper;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Tests.Core;

namespace Pelterix.EmbeddedTestBench.Tests.KeySight;

/// <summary>
/// A project with one plugin hardware on a socat pty pair (<see cref="PortName"/> for the plan, <see cref="DevicePath"/>
/// for the device end), whose steps come from the plugins as the loader loads them from Plugins/.
/// </summary>
internal sealed class PluginPlan : IDisposable
{
    public static readonly IInternalPluginLoader Loader = PluginLoaderProvider.GetPluginLoader();

    private readonly Process socat;
    public string Folder { get; } = Directory.CreateTempSubdirectory("etb-plugin").FullName;
    public string PortName => Path.Combine(Folder, "tty");
    public string DevicePath => Path.Combine(Folder, "ttyDEV");
    public TestProject Project { get; } = new("Plugin example");
    public ITestCase Case { get; }
    public dynamic Hardware { get; }

    /// <param name="portProperty">The hardware type's property that takes the COM port name.</param>
    public PluginPlan(string hardwareTypeId, string portProperty = "ComPortName")
    {
        ServiceLocator.Set<ITestStepTypeProvider>(Loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(Loader.GetHardwareTypeProvider());
        socat = Process.Start("socat", $"pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={DevicePath}");
        for (int i = 0; i < 100 && !(File.Exists(PortName) && File.Exists(DevicePath)); i++) Thread.Sleep(50);

        Project.AddEmptyHardware("Device");
        ((EmbeddedTestBench.Core.Model.Hardwares.Hardware)Project.Hardwares[0]).HardwareTypeMetadata = Loader.GetHardwareTypeProvider().GetFromCache(Guid.Parse(hardwareTypeId));
        Hardware = Project.Hardwares[0].HardwareTypeObject;
        ((object)Hardware).GetType().GetProperty(portProperty)!.SetValue(Hardware, PortName);
        Project.AddEmptyTestSpecification("Device check");
        Case = Project.TestSpecifications[0].AddNewTestCase("Steps of the plugin");
    }

    /// <summary>Adds a step of the given plugin step type (metadata ID) and returns its step type object.</summary>
    public dynamic AddStep(string stepTypeId, bool abortOnFailure = true)
    {
        var metadata = Loader.GetTestStepTypeProvider().GetFromCache(Guid.Parse(stepTypeId));
        var step = Case.AddNewTestStep(metadata.DisplayName);
        step.IsAbortOnFailure = abortOnFailure;
        step.StepTypeObject = metadata.CreateTestStepType(step);
        return step.StepTypeObject;
    }

    public void AddOpenHardware()
    {
        var step = Case.AddNewTestStep("Open");
        var open = new OpenHardwareConnectionTestStepType(step);
        open.HardwareList.First().Selected = true;
        step.StepTypeObject = open;
    }

    public void AddCloseHardware()
    {
        var step = Case.AddNewTestStep("Close");
        var close = new CloseHardwareConnectionTestStepType(step);
        close.HardwareList.First().Selected = true;
        step.StepTypeObject = close;
    }

    /// <summary>Makes the plan from the project and saves it as the editor does.</summary>
    public string Save(string? path = null)
    {
        path ??= Path.Combine(Folder, "plan.etbtpl");
        using var reference = new OpenedItemReference<TestPlan>(TestPlan.CreateFromTestProject(Project), path, ProjectFileSaveOptions.None, Loader);
        reference.Save(true, false);
        return path;
    }

    /// <summary>Saves the plan, loads it as the command-line program does, runs it and returns its steps.</summary>
    public async Task<IReadOnlyList<TestStepExecution>> Run()
    {
        using var loaded = new OpenedItemReference<TestPlan>(Save(), Loader);
        var plan = loaded.Load();
        var context = new TestContext();
        await plan.ExecuteAsync(context, context, new TestExecutionTraceWriter(), new CurrentThreadProgressReporter(), CancellationToken.None);
        return Steps(plan);
    }

    /// <summary>Runs "execute -t plan -o out -lang 2" plus <paramref name="arguments"/> through the parser of the command-line program.</summary>
    public async Task<(int Code, string Text)> RunCli(params string[] arguments)
    {
        var console = new TestConsole();
        var code = await MainClass.BuildParser(Loader).InvokeAsync(new[] { "execute", "-t", Save(), "-o", Output, "-lang", "2" }.Concat(arguments).ToArray(), console);
        return (code, console.Out.ToString() + console.Error.ToString());
    }

    public string Output => Path.Combine(Folder, "out");

    /// <summary>The steps of the results the command-line program saved (--ExportAs SaveInputFileToOutputFolder).</summary>
    public IReadOnlyList<TestStepExecution> SavedResults()
    {
        using var reference = new OpenedItemReference<TestPlan>(Directory.GetFiles(Output, "Results_*.etbtpl").Single(), Loader);
        return Steps(reference.Load());
    }

    private static IReadOnlyList<TestStepExecution> Steps(TestPlan plan)
        => ((TestCaseExecutionRun)plan.ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[0].TestCaseExecutionRuns[0])
            .TestSteps.Cast<TestStepExecution>().ToList();

    /// <summary>
    /// With ETB_EXAMPLES_DIR=&lt;repo&gt;/examples, saves the plan as the shipped example, its hardware on <paramref name="portName"/>.
    /// </summary>
    public void SaveExample(string fileName, string portName)
    {
        var examples = Environment.GetEnvironmentVariable("ETB_EXAMPLES_DIR");
        if (!string.IsNullOrEmpty(examples))
        {
            Hardware.ComPortName = portName;
            Save(Path.Combine(Path.GetFullPath(examples), fileName));
            Hardware.ComPortName = PortName;
        }
    }

    public void Dispose()
    {
        // The command-line program sets the process-wide culture for the chosen language.
        CultureInfo.DefaultThreadCurrentCulture = null;
        CultureInfo.DefaultThreadCurrentUICulture = null;
        socat.Kill();
        socat.WaitForExit();
        Directory.Delete(Folder, true);
    }
}
