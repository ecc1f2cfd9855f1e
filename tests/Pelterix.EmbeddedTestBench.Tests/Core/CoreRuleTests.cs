/*
 * Tests rules of the core model and engine directly, without the command-line program. These cover
 * how a radio-button step turns a pick into a state, how the plugin loader copes with a file that
 * is not an assembly, which elements a plan built from a project keeps, that copies of cases and
 * steps do not share keys with the original, and that the engine refuses a second start while a
 * plan is running. The constructor registers the loader's providers through ServiceLocator first,
 * because the model resolves step and hardware types through it.
 */
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.Core;

/// <summary>
/// Rules the core jobs rest on.
/// </summary>
public sealed class CoreRuleTests
{
    private readonly IInternalPluginLoader loader = PluginLoaderProvider.GetPluginLoader();

    public CoreRuleTests()
    {
        ServiceLocator.Set<ITestStepTypeProvider>(loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(loader.GetHardwareTypeProvider());
    }

    /// <summary>
    /// Keeps only the last report, so a test sees the state the step ended in.
    /// </summary>
    private sealed class Progress : IProgress<ITestExecutionProgress>
    {
        public ITestExecutionProgress? Last { get; private set; }
        public void Report(ITestExecutionProgress value) => Last = value;
    }

    /// <summary>
    /// An empty pick gives Cancelled. "No" is expected to be unselected and gives Failed. "Yes" is
    /// the expected selection and gives Passed.
    /// </summary>
    [Theory]
    [InlineData("", TestExecutionState.Cancelled)]
    [InlineData("No", TestExecutionState.Failed)]
    [InlineData("Yes", TestExecutionState.Passed)]
    public async Task RadioButton_StateFollowsThePick(string pick, TestExecutionState expected)
    {
        var step = new TestProject("P").TestSpecificationsAdd().AddNewTestCase("C").AddNewTestStep("Pick one");
        var radio = new SelectableValueRadioButtonTestStepType(new[]
        {
            new SelectableValue { DisplayText = "Yes", ExpectedSelection = true },
            new SelectableValue { DisplayText = "No", ExpectedSelection = false },
        }, "?", null!, step);
        var progress = new Progress();

        // The context answers the selection with the given pick.
        await radio.ExecuteAsync(new TestContext { Pick = { pick } }, progress, CancellationToken.None);

        Assert.Equal(expected, progress.Last!.State);
    }

    [Fact]
    public void PluginLoader_SkipsAFileThatIsNoAssembly_AndKeepsTheCoreTypes()
    {
        var plugins = Directory.CreateTempSubdirectory("etb-plugins").FullName;
        Directory.CreateDirectory(Path.Combine(plugins, "Broken"));
        // A file with a .dll name that holds only text is placed in its own plugin folder.
        File.WriteAllText(Path.Combine(plugins, "Broken", "Broken.dll"), "no assembly");

        var pluginLoader = new PluginLoader(plugins);

        Assert.Empty(pluginLoader.LoadedPlugins);
        // Even with no plugin loaded, the core step types are still in the cache, here shown by
        // the info step type.
        Assert.True(pluginLoader.GetTestStepTypeProvider().ExistsInCache(Guid.Parse(CoreTestStepTypeProvider.InfoTestStepTypeGuid)));
    }

    [Fact]
    public void PluginLoader_ComposesCoreAndPluginHardwareTypes_WithTheirNames()
    {
        // Collects the display names of all hardware types, both those from the core and those
        // from plugins.
        var names = loader.GetHardwareTypeProvider().CachedValues.Select(metadata => metadata.DisplayName).ToList();

        Assert.Contains(Pelterix.EmbeddedTestBench.Core.Resources.StringLUT.HWTYPE_Null_DisplayName, names);
        // The Digistant plugin's resource class has an internal ResourceManager.
        Assert.Contains("Digistant", names);
    }

    [Fact]
    public void CreateFromTestProject_LeavesOutDisabledElements_AndKeepsTheProject()
    {
        var project = new TestProject("P");
        var off = project.TestSpecificationsAdd("Off");
        off.AddNewTestCase("C");
        // The first specification is disabled as a whole. In the second, only the "Disabled" case
        // is switched off below.
        off.IsEnabled = false;
        var mixed = project.TestSpecificationsAdd("Mixed");
        mixed.AddNewTestCase("On").AddNewTestStep("S");
        mixed.AddNewTestCase("Disabled").AddNewTestStep("S");
        mixed.TestCases[1].IsEnabled = false;

        var plan = TestPlan.CreateFromTestProject(project);

        // Only the "Mixed" specification remains, and it keeps only its enabled case.
        var execution = Assert.Single(plan.ExecutableElements);
        Assert.Equal(new[] { "On" }, execution.TestSpecification.TestCases.Select(c => c.DisplayName));
        // Building the plan leaves the project itself with both specifications and both cases.
        Assert.Equal(2, project.TestSpecifications.Count);
        Assert.Equal(2, mixed.TestCases.Count);
    }

    [Fact]
    public void AddAsCopy_KeysAddedToTheCopiedCaseOrStep_StayOffTheOriginal()
    {
        var specification = new TestProject("P").TestSpecificationsAdd();
        var original = specification.AddNewTestCase("C");
        var step = original.AddNewTestStep("S");
        specification.AddAsCopy(original);
        original.AddAsCopy(step);

        // Index 1 is the copy, because AddAsCopy appended it after the original.
        specification.TestCases[1].SelectedKeys.Add(new Key());
        original.TestSteps[1].SelectedKeys.Add(new Key());

        Assert.Empty(original.SelectedKeys);
        Assert.Empty(step.SelectedKeys);
    }

    [Fact]
    public async Task Engine_StartedAgainWhileRunning_RefusesAndStopStillEndsTheRunningPlan()
    {
        var project = new TestProject("P");
        var step = project.TestSpecificationsAdd().AddNewTestCase("C").AddNewTestStep("Wait");
        // The 60-second wait keeps the engine running long enough for the second start and for
        // Stop.
        step.StepTypeObject = new WaitTestStepType(TimeUnit.Seconds, 60, step);
        using var engine = new CoreTestExecutionEngine(TestPlan.CreateFromTestProject(project));
        var run = engine.StartAsync(new TestContext(), new CurrentThreadProgressReporter());

        // The discard inside the lambda means the check sees a throw that happens when StartAsync
        // is called, not a faulted task.
        Assert.Throws<InvalidOperationException>(() => { _ = engine.StartAsync(new TestContext(), new CurrentThreadProgressReporter()); });
        engine.Stop();

        // WaitAsync throws a TimeoutException if Stop has not ended the run within 10 seconds, so
        // a run that keeps going fails the test.
        await run.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(engine.IsRunning);
    }
}

internal static class ProjectExtensions
{
    /// <summary>
    /// Adds an empty specification and returns it.
    /// </summary>
    public static Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications.ITestSpecification TestSpecificationsAdd(this TestProject project, string name = "S")
    {
        project.AddEmptyTestSpecification(name);
        // Returns the last specification, which is the one AddEmptyTestSpecification just added at
        // the end.
        return project.TestSpecifications[project.TestSpecifications.Count - 1];
    }
}
