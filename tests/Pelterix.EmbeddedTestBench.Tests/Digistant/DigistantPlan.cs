using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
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

namespace Pelterix.EmbeddedTestBench.Tests.Digistant;

/// <summary>
/// A project with one Digistant (group 1, user 2) on a socat pty pair whose far end is served by the stand-in
/// (stubs/DigistantStandIn); steps and settings come from the plugin as the loader loads it from Plugins/.
/// </summary>
internal sealed class DigistantPlan : IDisposable
{
    private const string DigistantHardware = "{B7A16C1C-5172-4F55-8415-6593B9908BB9}";
    private const string MeasurementStep = "{E173BCC1-F913-47E7-BCF3-54D4C0CD4583}";
    private const string TransmissionStep = "{3D1F6A52-8E0B-4C7A-9B61-2F4E5C8D7A19}";

    private static readonly IInternalPluginLoader Loader = PluginLoaderProvider.GetPluginLoader();
    private readonly Process socat;
    private readonly Process standIn;
    private readonly List<string> deviceLog = new();
    private readonly Assembly plugin;
    private readonly Assembly unitsNet;

    public string Folder { get; } = Directory.CreateTempSubdirectory("etb-digistant").FullName;
    public TestProject Project { get; } = new("P");
    public ITestCase Case { get; }
    public dynamic Hardware { get; }

    /// <summary>The command lines the stand-in received.</summary>
    public IReadOnlyList<string> DeviceLog
    {
        get { lock (deviceLog) return deviceLog.Where(l => l.StartsWith("received: ", StringComparison.Ordinal)).Select(l => l[10..]).ToList(); }
    }

    public DigistantPlan(bool blockCheck)
    {
        ServiceLocator.Set<ITestStepTypeProvider>(Loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(Loader.GetHardwareTypeProvider());
        string port = Path.Combine(Folder, "tty"), device = Path.Combine(Folder, "ttyDEV");
        socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={device}");
        for (int i = 0; i < 100 && !(File.Exists(port) && File.Exists(device)); i++) Thread.Sleep(50);
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DigistantStandIn.dll")}\" {device} --group 1 --user 2 --blockcheck {(blockCheck ? "on" : "off")}")
        {
            RedirectStandardOutput = true,
        };
        standIn = Process.Start(start)!;
        var ready = new ManualResetEventSlim();
        standIn.OutputDataReceived += (_, e) => { lock (deviceLog) deviceLog.Add(e.Data ?? string.Empty); ready.Set(); };
        standIn.BeginOutputReadLine();
        ready.Wait(TimeSpan.FromSeconds(10));

        Project.AddEmptyHardware("Digistant");
        ((EmbeddedTestBench.Core.Model.Hardwares.Hardware)Project.Hardwares[0]).HardwareTypeMetadata = Loader.GetHardwareTypeProvider().GetFromCache(Guid.Parse(DigistantHardware));
        Hardware = Project.Hardwares[0].HardwareTypeObject;
        Hardware.COMPortName = port;
        Hardware.GroupAddress = 1;
        Hardware.UserAddress = 2;
        Hardware.BlockCheck = blockCheck;
        Hardware.CommandDelayMilliseconds = 0;
        plugin = ((object)Hardware).GetType().Assembly;
        unitsNet = AssemblyLoadContext.GetLoadContext(plugin)!.LoadFromAssemblyName(new AssemblyName("UnitsNet"));
        Project.AddEmptyTestSpecification("S");
        Case = Project.TestSpecifications[0].AddNewTestCase("C");
        var open = new OpenHardwareConnectionTestStepType(Case.AddNewTestStep("Open"));
        open.HardwareList.First().Selected = true;
        Case.TestSteps[0].StepTypeObject = open;
    }

    /// <summary>A plugin object, e.g. New("MeasurementSettings.CurrentMeasurementSettings").</summary>
    public dynamic New(string modelType, params object[] args) =>
        Activator.CreateInstance(plugin.GetType("Pelterix.EmbeddedTestBench.Plugin.Digistant.Model." + modelType)!, args)!;

    /// <summary>A validator of the plugin for the quantity, e.g. Validator("AbsoluteValuesValidator`1", "ElectricCurrent", low, high).</summary>
    public dynamic Validator(string name, string quantity, params object[] args) =>
        Activator.CreateInstance(plugin.GetType("Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation." + name)!.MakeGenericType(unitsNet.GetType("UnitsNet." + quantity)!), args)!;

    /// <summary>A quantity of the plugin's UnitsNet, e.g. Q("ElectricPotential", "1.5 V").</summary>
    public object Q(string quantity, string text) =>
        unitsNet.GetType("UnitsNet.Quantity")!.GetMethod("Parse", new[] { typeof(IFormatProvider), typeof(Type), typeof(string) })!
            .Invoke(null, new object[] { CultureInfo.InvariantCulture, unitsNet.GetType("UnitsNet." + quantity)!, text })!;

    /// <summary>An enum value of the plugin or its UnitsNet, e.g. E("Model.Enumerations.RtdType", "Pt100").</summary>
    public object E(string type, string value) =>
        Enum.Parse(plugin.GetType("Pelterix.EmbeddedTestBench.Plugin.Digistant." + type) ?? unitsNet.GetType(type)!, value);

    public void Transmit(object setting, bool abortOnFailure = true) => AddStep(TransmissionStep, abortOnFailure).DigistantTransmissionSetting = (dynamic)setting;

    public void Measure(object setting, bool abortOnFailure = false) => AddStep(MeasurementStep, abortOnFailure).DigistantMeasurementSetting = (dynamic)setting;

    private dynamic AddStep(string stepTypeId, bool abortOnFailure)
    {
        var step = Case.AddNewTestStep("Step" + Case.TestSteps.Count);
        step.IsAbortOnFailure = abortOnFailure;
        step.StepTypeObject = Loader.GetTestStepTypeProvider().GetFromCache(Guid.Parse(stepTypeId)).CreateTestStepType(step);
        dynamic stepType = step.StepTypeObject;
        stepType.DigistantHardware = Hardware;
        return stepType;
    }

    /// <summary>
    /// Closes the hardware after the steps, makes the plan, saves and loads it as the command-line program does, runs
    /// it and returns the steps between opening and closing the hardware.
    /// </summary>
    public async Task<IReadOnlyList<TestStepExecution>> Run([CallerMemberName] string name = "")
    {
        var close = new CloseHardwareConnectionTestStepType(Case.AddNewTestStep("Close"));
        close.HardwareList.First().Selected = true;
        Case.TestSteps[^1].StepTypeObject = close;
        var path = Path.Combine(Folder, "plan.etbtpl");
        using (var reference = new OpenedItemReference<TestPlan>(TestPlan.CreateFromTestProject(Project), path, ProjectFileSaveOptions.None, Loader))
        {
            reference.Save(true, false);
        }

        // ETB_EXAMPLES_DIR=<repo>/examples keeps the plans as examples for the command-line program (map the COM
        // port with a hardware mapper file).
        var examples = Environment.GetEnvironmentVariable("ETB_EXAMPLES_DIR");
        if (!string.IsNullOrEmpty(examples))
        {
            File.Copy(path, Path.Combine(Path.GetFullPath(examples), $"digistant-{name.Split('_')[0].ToLowerInvariant()}{(name.Contains("Error") ? "-error" : string.Empty)}.etbtpl"), true);
        }

        using var loaded = new OpenedItemReference<TestPlan>(path, Loader);
        var plan = loaded.Load();
        var context = new TestContext();
        await plan.ExecuteAsync(context, context, new TestExecutionTraceWriter(), new CurrentThreadProgressReporter(), CancellationToken.None);
        var run = (TestCaseExecutionRun)plan.ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[0].TestCaseExecutionRuns[0];
        return run.TestSteps.Cast<TestStepExecution>().Skip(1).SkipLast(1).ToList();
    }

    public void Dispose()
    {
        standIn.Kill();
        standIn.WaitForExit();
        socat.Kill();
        socat.WaitForExit();
        Directory.Delete(Folder, true);
    }
}
