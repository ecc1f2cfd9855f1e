/*
 * Runs the multiplexer plugin through PluginPlan over a pseudo-terminal pair. The constructor adds
 * a three-channel module and an open step, and each test adds its own steps and a close step. One
 * test runs the saved plan through the command-line parser, with a device process on the far end,
 * and checks the saved results and the exported XML. The other test plays the device itself with a
 * short reply and expects only the status step to fail.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.KeySight;

/// <summary>
/// The 34970A multiplexer plugin as the loader loads it: a plan opens the hardware, changes channels, reads their
/// status back from the stand-in (stubs/Mux34970AStandIn) and closes the hardware.
/// </summary>
[Collection("Console")]
public sealed class KeySightJobTests : IDisposable
{
    private const string Mux34970A = "{AA8EB109-F859-4957-859B-7A8229D1CC9B}";
    private const string ChangeMuxChannels = "{5E5A9EFF-451F-4F7E-A208-F0B956F8DD6C}";
    private const string GetMuxChannelStatus = "{71B0885A-673B-4F52-BD83-42CF8B1077AE}";

    private readonly PluginPlan plan = new(Mux34970A);

    public KeySightJobTests()
    {
        // One module with the channels 101, 102 and 103.
        var definitionType = ((object)plan.Hardware).GetType().Assembly.GetType("Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.Mux34970AModuleDefinition")!;
        ((System.Collections.IList)plan.Hardware.ModuleConfiguration.Modules).Add(Activator.CreateInstance(definitionType, 3));
        plan.AddOpenHardware();
    }

    public void Dispose() => plan.Dispose();

    private dynamic Status(string name) => Enum.Parse(((object)plan.Hardware).GetType().Assembly.GetType("Pelterix.EmbeddedTestBench.Plugin.KeySight.Enums.ChannelStatus")!, name);

    private static string Examples([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file)!, "..", "..", "..", "examples"));

    private dynamic AddStep(string id, bool abortOnFailure = true)
    {
        var step = plan.AddStep(id, abortOnFailure);
        step.MultiplexerHardware = plan.Hardware;
        return step;
    }

    [Fact]
    public async Task Execute_ChangesChannelsAndRecordsAndExportsTheStatusReadFromTheStandIn()
    {
        var channels = AddStep(ChangeMuxChannels).Modules[0].Channels;
        channels[0].Status = Status("Closed");
        channels[1].Status = Status("Opened");
        channels[2].Status = Status("Closed");
        AddStep(GetMuxChannelStatus);
        plan.AddCloseHardware();
        plan.SaveExample("keysight-mux.etbtpl", "/tmp/ttyMUX");
        var examples = Examples();
        using var standIn = Process.Start("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Mux34970AStandIn.dll")}\" {plan.DevicePath}");

        var (code, text) = await plan.RunCli("--ExportAs", "FastReport,SaveInputFileToOutputFolder", "-frt", Path.Combine(examples, "report.frx"), "-xsd", Path.Combine(examples, "testplan.xsd"));
        // The device process is killed as soon as the command line returns; results are then read
        // from the files it saved.
        standIn.Kill();

        Assert.True(code == 0, text);
        var steps = plan.SavedResults();
        Assert.All(steps, s => Assert.Equal(TestExecutionState.Passed, s.State));
        // Index 0 is the open step and 1 the change, so steps[2] is the status read whose channels
        // are compared.
        dynamic read = steps[2].TestStep.StepTypeObject;
        Assert.Equal(new[] { "Closed", "Opened", "Closed" }, ((IEnumerable<dynamic>)read.Modules[0].Channels).Select(c => (string)c.Status.ToString()));
        // The exported XML holds the three channel actions next to each other, so they appear
        // joined in channel order.
        Assert.Contains("Close channelOpen channelClose channel", File.ReadAllText(Path.Combine(plan.Output, "testplan_tmp.xml")));
    }

    [Fact]
    public async Task GetStatus_ReplyWithWrongNumberOfValues_FailsTheStep()
    {
        AddStep(GetMuxChannelStatus, abortOnFailure: false);
        plan.AddCloseHardware();
        // Opens the device end with a one-byte buffer so the reply is written out at once. It
        // reads the single query line and answers with two values for three channels.
        var device = Task.Run(() =>
        {
            using var stream = new FileStream(plan.DevicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            var query = new StreamReader(stream).ReadLine();
            stream.Write("1,0\n"u8);
            return query;
        });

        var steps = await plan.Run();

        Assert.Equal("ROUT:CLOS? (@101,102,103)", await device);
        // steps[1] is the status read, after the open step. The close step after it still runs and
        // passes because this step does not abort on failure.
        Assert.Equal(TestExecutionState.Failed, steps[1].State);
        Assert.Contains("one value per requested channel", steps[1].ActualResult);
        Assert.Equal(TestExecutionState.Passed, steps[2].State);
    }
}
