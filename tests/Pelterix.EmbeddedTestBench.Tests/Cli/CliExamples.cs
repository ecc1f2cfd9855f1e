using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;

namespace Pelterix.EmbeddedTestBench.Tests.Cli;

/// <summary>
/// Builds the example test plans of examples/ with the project's own classes. core-steps.etbtpl:
/// an info step, a wait of one second, a manual confirmation and a request for two values
/// (an integer and a double). Answers for the console: a line for the confirmation, then the two values.
/// </summary>
internal static class CliExamples
{
    public const string SampleHardwareTypeId = "{00d37293-83f8-4228-8b4a-3b3e5e36185d}";
    public const string DoSampleStepId = "{a1cf2a68-f930-4b47-bcc7-b8751098749b}";

    public static void SaveCoreStepsPlan(string path, IInternalPluginLoader loader)
    {
        var project = new TestProject("CLI example");
        project.AddEmptyTestSpecification("Power-on check");
        var testCase = project.TestSpecifications[0].AddNewTestCase("Operator check");

        var info = testCase.AddNewTestStep("Welcome");
        info.Description = "Checks a device with the operator's help.";

        var wait = testCase.AddNewTestStep("Settle");
        wait.StepTypeObject = new WaitTestStepType(TimeUnit.Seconds, 1, wait);

        var manual = testCase.AddNewTestStep("Power on");
        manual.Description = "Switch the device on, then confirm.";
        manual.StepTypeObject = new ManualTestStepType(manual);

        var request = testCase.AddNewTestStep("Readings");
        var serialNumber = new IntegerRequestableValue { DisplayName = "Serial number" };
        var voltage = new DoubleRequestableValue { DisplayName = "Supply voltage", Description = "Volt" };
        request.StepTypeObject = new RequestValuesTestStepType(new IRequestableValue[] { serialNumber, voltage }, request);

        Save(project, path, loader);
    }

    /// <summary>
    /// sample-hardware.etbtpl: one hardware of the sample plugin (loaded from Plugins/SamplePlugin) on
    /// <paramref name="comPortName"/>, and a case that opens it, writes to it with the sample step
    /// (DoNumber 101, so it passes) and closes it.
    /// </summary>
    public static void SaveSampleHardwarePlan(string path, string comPortName, IInternalPluginLoader loader)
    {
        var project = new TestProject("CLI hardware example");
        project.AddEmptyHardware("Sample device");
        var hardware = (Hardware)project.Hardwares[0];
        hardware.HardwareTypeMetadata = loader.GetHardwareTypeProvider().GetFromCache(Guid.Parse(SampleHardwareTypeId));
        dynamic sampleHardware = hardware.HardwareTypeObject;
        sampleHardware.ComPortName = comPortName;

        project.AddEmptyTestSpecification("Device check");
        var testCase = project.TestSpecifications[0].AddNewTestCase("Write to the device");

        var open = testCase.AddNewTestStep("Open");
        open.StepTypeObject = new OpenHardwareConnectionTestStepType(open);
        ((OpenHardwareConnectionTestStepType)open.StepTypeObject).HardwareList.First().Selected = true;

        var write = testCase.AddNewTestStep("Write");
        write.StepTypeObject = loader.GetTestStepTypeProvider().GetFromCache(Guid.Parse(DoSampleStepId)).CreateTestStepType(write);
        dynamic doSample = write.StepTypeObject;
        doSample.SampleHardware = sampleHardware;
        doSample.DoNumber = 101;

        var close = testCase.AddNewTestStep("Close");
        close.StepTypeObject = new CloseHardwareConnectionTestStepType(close);
        ((CloseHardwareConnectionTestStepType)close.StepTypeObject).HardwareList.First().Selected = true;

        Save(project, path, loader);
    }

    private static void Save(TestProject project, string path, IInternalPluginLoader loader)
    {
        var plan = TestPlan.CreateFromTestProject(project);
        using var reference = new OpenedItemReference<TestPlan>(plan, path, ProjectFileSaveOptions.None, loader);
        reference.Save(true, false);
    }
}
