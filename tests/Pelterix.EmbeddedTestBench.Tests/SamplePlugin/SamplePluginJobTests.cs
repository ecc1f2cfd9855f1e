/*
 * Builds plans for the sample plugin with PluginPlan, using the sample hardware type, and runs
 * them either through the command line or directly. Each test reads the states and results of the
 * saved steps by index, where the positions follow from the open, step and close order that
 * AddDoSample adds. The Console collection keeps these tests from running alongside other classes
 * in that collection.
 */
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Tests.KeySight;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.SamplePlugin;

/// <summary>
/// The sample plugin as the loader loads it: DoSampleStep writes its line to the sample hardware's serial port
/// (the test reads the other end of the socat pty pair), DoSampleWithDetailStep gives its result string, -spde sets
/// the plugin settings.
/// </summary>
[Collection("Console")]
public sealed class SamplePluginJobTests : IDisposable
{
    /// <summary>
    /// Identifiers of the hardware type and the two step types, given to PluginPlan.
    /// </summary>
    private const string SampleHardware = "{00d37293-83f8-4228-8b4a-3b3e5e36185d}";
    private const string DoSample = "{a1cf2a68-f930-4b47-bcc7-b8751098749b}";
    private const string DoSampleWithDetail = "{b787b3e9-a21a-495a-9102-8b1f8df7a89e}";

    /// <summary>
    /// A new plan for each test, disposed after it.
    /// </summary>
    private readonly PluginPlan plan = new(SampleHardware);

    public void Dispose() => plan.Dispose();

    /// <summary>
    /// Adds open hardware at index 0, the DoSample step at 1 and close hardware at 2. A step added
    /// afterwards lands at 3.
    /// </summary>
    private void AddDoSample(int doNumber)
    {
        plan.AddOpenHardware();
        var step = plan.AddStep(DoSample, abortOnFailure: false);
        step.SampleHardware = plan.Hardware;
        step.DoNumber = doNumber;
        plan.AddCloseHardware();
    }

    /// <summary>
    /// Task.Run keeps the blocking read off the test's thread. The test starts it before the run,
    /// so a reader is waiting when the step writes.
    /// </summary>
    private Task<string?> ReadDeviceLine() => Task.Run(() =>
    {
        using var device = new StreamReader(new FileStream(plan.DevicePath, FileMode.Open, FileAccess.Read));
        return device.ReadLine();
    });

    [Fact]
    public async Task Execute_DoSampleWritesItsLine_DetailStepGivesItsResult_SpdeSetsTheSettings()
    {
        AddDoSample(101);
        var detail = plan.AddStep(DoSampleWithDetail);
        detail.DoSampleNumber = 101;
        detail.DemoString = "abc";
        plan.SaveExample("sample-plugin.etbtpl", "/tmp/ttySAMPLE");
        var line = ReadDeviceLine();

        // The asserts expect -spde with "demo" to give DoSample the result "demodaten" and to set
        // the settings number to 42.
        var (code, text) = await plan.RunCli("-spde", "demo", "--ExportAs", "SaveInputFileToOutputFolder");

        Assert.True(code == 0, text);
        Assert.Equal("Writing Test Data", await line);
        var steps = plan.SavedResults();
        Assert.Equal((TestExecutionState.Passed, "demodaten"), (steps[1].State, steps[1].ActualResult));
        Assert.Equal((TestExecutionState.Passed, "abc 101"), (steps[3].State, (string)((dynamic)steps[3].TestStep.StepTypeObject).ResultString));
        var settings = PluginPlan.Loader.GetPluginSettings().Single(s => s.GetType().Name == "SamplePluginSettings");
        Assert.Equal(42, settings.GetType().GetProperty("SamplePluginSettingNumber")!.GetValue(settings));
    }

    [Fact]
    public async Task DoSample_Number100_Fails()
    {
        // The asserts expect the number 100 to fail the step.
        AddDoSample(100);

        var steps = await plan.Run();

        Assert.Equal(TestExecutionState.Failed, steps[1].State);
    }

    [Fact]
    public async Task DoSample_WithoutHardware_Fails()
    {
        // With no hardware added, the step is at index 0 and runs with its hardware unassigned.
        var step = plan.AddStep(DoSample, abortOnFailure: false);
        step.DoNumber = 101;

        var steps = await plan.Run();

        Assert.Equal(TestExecutionState.Failed, steps[0].State);
        Assert.Contains("Not all hardware items are assigned", steps[0].ActualResult);
    }
}
