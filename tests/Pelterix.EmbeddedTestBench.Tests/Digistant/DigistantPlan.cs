using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Tests.KeySight;

namespace Pelterix.EmbeddedTestBench.Tests.Digistant;

/// <summary>
/// A <see cref="PluginPlan"/> with one Digistant (group 1, user 2) whose far end is served by the stand-in
/// (stubs/DigistantStandIn); steps and settings come from the plugin as the loader loads it from Plugins/.
/// </summary>
internal sealed class DigistantPlan : IDisposable
{
    private const string DigistantHardware = "{B7A16C1C-5172-4F55-8415-6593B9908BB9}";
    private const string MeasurementStep = "{E173BCC1-F913-47E7-BCF3-54D4C0CD4583}";
    private const string TransmissionStep = "{3D1F6A52-8E0B-4C7A-9B61-2F4E5C8D7A19}";

    private readonly PluginPlan plan = new(DigistantHardware, "COMPortName");
    private readonly Process standIn;
    private readonly List<string> deviceLog = new();
    private readonly Assembly plugin;
    private readonly Assembly unitsNet;
    private readonly bool openHardware;

    /// <summary>The command lines the stand-in received.</summary>
    public IReadOnlyList<string> DeviceLog
    {
        get { lock (deviceLog) return deviceLog.Where(l => l.StartsWith("received: ", StringComparison.Ordinal)).Select(l => l[10..]).ToList(); }
    }

    /// <param name="openHardware">Whether the plan starts with an "open hardware" step.</param>
    public DigistantPlan(bool blockCheck, bool openHardware = true)
    {
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "DigistantStandIn.dll")}\" {plan.DevicePath} --group 1 --user 2 --blockcheck {(blockCheck ? "on" : "off")}")
        {
            RedirectStandardOutput = true,
        };
        standIn = Process.Start(start)!;
        var ready = new ManualResetEventSlim();
        standIn.OutputDataReceived += (_, e) => { lock (deviceLog) deviceLog.Add(e.Data ?? string.Empty); ready.Set(); };
        standIn.BeginOutputReadLine();
        ready.Wait(TimeSpan.FromSeconds(10));

        plan.Hardware.GroupAddress = 1;
        plan.Hardware.UserAddress = 2;
        plan.Hardware.BlockCheck = blockCheck;
        plan.Hardware.CommandDelayMilliseconds = 0;
        plugin = ((object)plan.Hardware).GetType().Assembly;
        unitsNet = AssemblyLoadContext.GetLoadContext(plugin)!.LoadFromAssemblyName(new AssemblyName("UnitsNet"));
        this.openHardware = openHardware;
        if (openHardware)
        {
            plan.AddOpenHardware();
        }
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
        var stepType = plan.AddStep(stepTypeId, abortOnFailure);
        stepType.DigistantHardware = plan.Hardware;
        return stepType;
    }

    /// <summary>
    /// Closes the hardware after the steps, saves the plan, loads and runs it as the command-line program does and
    /// returns the steps between opening (where the plan has that step) and closing the hardware.
    /// </summary>
    public async Task<IReadOnlyList<TestStepExecution>> Run([CallerMemberName] string name = "")
    {
        plan.AddCloseHardware();

        // ETB_EXAMPLES_DIR=<dir> keeps the plans as examples for the command-line program (map the COM port with a
        // hardware mapper file).
        var examples = Environment.GetEnvironmentVariable("ETB_EXAMPLES_DIR");
        if (!string.IsNullOrEmpty(examples))
        {
            plan.Save(Path.Combine(Path.GetFullPath(examples), $"digistant-{name.Split('_')[0].ToLowerInvariant()}{(name.Contains("Error") ? "-error" : string.Empty)}.etbtpl"));
        }

        return (await plan.Run()).Skip(openHardware ? 1 : 0).SkipLast(1).ToList();
    }

    public void Dispose()
    {
        standIn.Kill();
        standIn.WaitForExit();
        plan.Dispose();
    }
}
