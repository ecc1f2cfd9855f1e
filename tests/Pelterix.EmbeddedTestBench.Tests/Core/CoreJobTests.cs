/*
 * Tests the core workflow without the command line. CreateProject builds a project in code,
 * SaveAndLoad saves and reopens items through OpenedItemReference, TestPlan.CreateFromTestProject
 * turns the project into a plan, Run executes it with a TestContext that gives the operator
 * answers, and Export writes the results. The constructor registers the loader's providers in
 * ServiceLocator and writes the text file the show step reads, and Dispose deletes the temp
 * folder. Steps and Case walk the first executable element's first specification run. Export is
 * internal so other tests can export a plan that has run.
 */
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Export;
using Pelterix.EmbeddedTestBench.Core.Export.Decider;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.SelectableValues;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Xunit;
using ExportFormat = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportFormat;

namespace Pelterix.EmbeddedTestBench.Tests.Core;

/// <summary>
/// The core jobs: a project saved and loaded, a plan made from it, saved, loaded, run and exported.
/// </summary>
public sealed class CoreJobTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("etb-core").FullName;
    private readonly IInternalPluginLoader loader = PluginLoaderProvider.GetPluginLoader();
    /// <summary>
    /// Holds "file content", which Run_LoadedPlan_PassesEveryStep and the XML export test expect to
    /// see shown.
    /// </summary>
    private readonly string shownFile;

    public CoreJobTests()
    {
        // ServiceLocator is process-wide, so each test class sets these again in its own
        // constructor.
        ServiceLocator.Set<ITestStepTypeProvider>(loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(loader.GetHardwareTypeProvider());
        shownFile = Path.Combine(folder, "shown.txt");
        File.WriteAllText(shownFile, "file content");
    }

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Project "P" / specification "S" / case "C1" with an info, a wait, a show-file and a checkbox step, and case "C2" with an info step.
    /// </summary>
    private TestProject CreateProject()
    {
        var project = new TestProject("P");
        project.AddEmptyTestSpecification("S");
        var spec = project.TestSpecifications[0];
        spec.Author = "Tester";
        var case1 = spec.AddNewTestCase("C1");
        case1.AddNewTestStep("Info");
        var wait = case1.AddNewTestStep("Wait");
        // A one-millisecond wait keeps the runs fast.
        wait.StepTypeObject = new WaitTestStepType(TimeUnit.Milliseconds, 1, wait);
        var show = case1.AddNewTestStep("Show");
        show.StepTypeObject = new ShowFileContentTestStepType("info", shownFile, null!, show);
        var check = case1.AddNewTestStep("Check");
        // A is expected to be ticked and B unticked. A context that picks "A" passes this step,
        // and a context that picks "B" fails it.
        check.StepTypeObject = new SelectableValueCheckboxTestStepType(new[] { Value("A", true), Value("B", false) }, "tick A", null!, check);
        // The second case has only an info step, so a run has five step executions in all.
        spec.AddNewTestCase("C2").AddNewTestStep("Info2");
        return project;
    }

    private static SelectableValue Value(string text, bool? expected) => new() { DisplayText = text, ExpectedSelection = expected };

    /// <summary>
    /// The save reference is disposed before a second reference loads the file from its path. The
    /// returned item therefore comes from the file and is not the instance that was passed in.
    /// </summary>
    private T SaveAndLoad<T>(T item, string fileName) where T : class, Pelterix.EmbeddedTestBench.Core.Interfaces.Common.ICanBeDirty
    {
        var path = Path.Combine(folder, fileName);
        using (var reference = new OpenedItemReference<T>(item, path, ProjectFileSaveOptions.None, loader))
        {
            reference.Save(true, false);
        }

        using var loaded = new OpenedItemReference<T>(path, loader);
        return loaded.Load();
    }

    private static async Task Run(TestPlan plan, TestContext context)
    {
        plan.Reset();
        // The same TestContext is passed as the first two arguments. There is no cancellation
        // token, so a run ends only by finishing or by an exception.
        await plan.ExecuteAsync(context, context, new TestExecutionTraceWriter(), new CurrentThreadProgressReporter(), CancellationToken.None);
    }

    /// <summary>
    /// Assumes one specification run and one run per case. Index 0 is C1 and index 1 is C2.
    /// </summary>
    private static IReadOnlyList<TestStepExecution> Steps(TestPlan plan, int testCase)
        => ((TestCaseExecutionRun)plan.ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[testCase].TestCaseExecutionRuns[0])
            .TestSteps.Cast<TestStepExecution>().ToList();

    /// <summary>
    /// Exports every element of the run plan through SimpleExporter, as the export windows do with all ticked.
    /// </summary>
    internal static Task Export(IInternalPluginLoader loader, TestPlan plan, ExportFormat format, List<KeyValuePair<string, string>> parameters)
    {
        // Flattens the plan one level at a time: specification runs, then cases, then case runs,
        // and finally their steps. Every collection goes to BasicExportDecider, so every element
        // counts as chosen for export.
        var specRuns = plan.ExecutableElements.SelectMany(e => e.TestSpecificationExecutionRuns).ToList();
        var cases = specRuns.SelectMany(r => r.TestCases).ToList();
        var caseRuns = cases.SelectMany(c => c.TestCaseExecutionRuns).Cast<TestCaseExecutionRun>().ToList();
        var decider = new BasicExportDecider(plan.ExecutableElements.Select(e => e.TestSpecification), plan.ExecutableElements, specRuns,
            cases.Select(c => c.TestCase), cases, caseRuns, caseRuns.SelectMany(r => r.TestSteps.Select(s => s.TestStep)),
            caseRuns.SelectMany(r => r.TestSteps), ExportType.TestPlan, true, true);
        return new SimpleExporter().Export(loader, plan, format, decider, parameters, CancellationToken.None);
    }

    private static ITestCaseExecution Case(TestPlan plan, int index) => plan.ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[index];

    [Fact]
    public void Project_SavedAsEtbprjAndLoaded_IsEqual()
    {
        var project = CreateProject();

        var loaded = SaveAndLoad(project, "p.etbprj");

        var spec = Assert.Single(loaded.TestSpecifications);
        // The tuple comparison checks name, author and ID together. The ID must survive the save
        // and load.
        Assert.Equal(("S", "Tester", project.TestSpecifications[0].ID), (spec.DisplayName, spec.Author, spec.ID));
        Assert.Equal(new[] { "C1", "C2" }, spec.TestCases.Select(c => c.DisplayName));
        var steps = spec.TestCases[0].TestSteps.ToList();
        Assert.Equal(new[] { "Info", "Wait", "Show", "Check" }, steps.Select(s => s.DisplayName));
        // After loading, each step points back to its own loaded case.
        Assert.Same(spec.TestCases[0], steps[0].TestCase);
        // CreateProject never gave "Info" a step type, yet it loads as InfoTestStepType.
        Assert.IsType<InfoTestStepType>(steps[0].StepTypeObject);
        Assert.Equal(1, Assert.IsType<WaitTestStepType>(steps[1].StepTypeObject).WaitTime);
        Assert.Equal(shownFile, Assert.IsType<ShowFileContentTestStepType>(steps[2].StepTypeObject).FilePath);
        var check = Assert.IsType<SelectableValueCheckboxTestStepType>(steps[3].StepTypeObject);
        Assert.Equal(new bool?[] { true, false }, check.CheckableValues.Select(v => v.ExpectedSelection));
        // The checkbox type's Name takes the step's display name "Check".
        Assert.Equal("Check", check.Name);
        // A freshly loaded project must not count as changed.
        Assert.False(loaded.IsDirty);
    }

    [Fact]
    public void Plan_FromProjectSavedAsEtbtplAndLoaded_IsEqual()
    {
        var plan = TestPlan.CreateFromTestProject(CreateProject());

        var loaded = SaveAndLoad(plan, "p.etbtpl");

        var execution = Assert.Single(loaded.ExecutableElements);
        // The plan keeps its executable element IDs through saving and loading.
        Assert.Equal(plan.ExecutableElements[0].ID, execution.ID);
        Assert.Equal(new[] { "C1", "C2" }, execution.TestSpecificationExecutionRuns[0].TestCases.Select(c => c.TestCase.DisplayName));
        Assert.Equal(new[] { "Info", "Wait", "Show", "Check" }, Steps(loaded, 0).Select(s => s.TestStep.DisplayName));
        // A loaded plan that has not run shows every step as Pending.
        Assert.All(Steps(loaded, 0), s => Assert.Equal(TestExecutionState.Pending, s.State));
    }

    [Fact]
    public async Task Run_LoadedPlan_PassesEveryStep()
    {
        var plan = SaveAndLoad(TestPlan.CreateFromTestProject(CreateProject()), "run.etbtpl");
        // The collection initializer adds "A" to the context's Pick list, which passes the
        // checkbox step.
        var context = new TestContext { Pick = { "A" } };

        await Run(plan, context);

        Assert.All(Steps(plan, 0), s => Assert.Equal(TestExecutionState.Passed, s.State));
        Assert.Equal(TestExecutionState.Passed, plan.ExecutableElements[0].State);
        // Shown receives the file's text once, from the single show step.
        Assert.Equal(new[] { "file content" }, context.Shown);
    }

    [Fact]
    public async Task Run_FailingStep_FailsTheCaseAndTheNextStepsRun()
    {
        var project = CreateProject();
        var show = project.TestSpecifications[0].TestCases[0].TestSteps[2];
        // With abort turned off, the show step's failure does not stop the case.
        show.IsAbortOnFailure = false;
        ((ShowFileContentTestStepType)show.StepTypeObject).FilePath = Path.Combine(folder, "missing.txt");
        var plan = TestPlan.CreateFromTestProject(project);

        await Run(plan, new TestContext { Pick = { "A" } });

        // Info and Wait pass, Show fails on the missing file, and Check still runs after it and
        // passes.
        Assert.Equal(new[] { TestExecutionState.Passed, TestExecutionState.Passed, TestExecutionState.Failed, TestExecutionState.Passed },
            Steps(plan, 0).Select(s => s.State));
        // The failure text names the missing file.
        Assert.Contains("missing.txt", Steps(plan, 0)[2].ActualResult);
        Assert.Equal(TestExecutionState.Failed, Case(plan, 0).State);
        // A failed case ends the specification run; the next case stays untouched.
        Assert.Equal(TestExecutionState.Pending, Case(plan, 1).State);
        Assert.Equal(TestExecutionState.Failed, plan.ExecutableElements[0].State);
    }

    [Fact]
    public async Task Run_FailingStepWithAbortOnFailure_StopsTheRun()
    {
        var plan = TestPlan.CreateFromTestProject(CreateProject());
        // Picking "B" fails the checkbox step, which keeps the IsAbortOnFailure value it was
        // created with.
        var context = new TestContext { Pick = { "B" } };

        // The failure comes out of ExecuteAsync as a TestFailedException.
        await Assert.ThrowsAsync<TestFailedException>(() => Run(plan, context));

        Assert.Equal(TestExecutionState.Failed, Steps(plan, 0)[3].State);
        // C2 never starts, so its only step stays Pending.
        Assert.Equal(TestExecutionState.Pending, Steps(plan, 1)[0].State);
    }

    [Fact]
    public async Task Run_DisabledCase_IsSkipped()
    {
        var plan = TestPlan.CreateFromTestProject(CreateProject());
        // Disabling the case on the plan's case object is enough to skip it.
        Case(plan, 1).TestCase.IsEnabled = false;

        await Run(plan, new TestContext { Pick = { "A" } });

        Assert.Equal(TestExecutionState.Skipped, Case(plan, 1).State);
        Assert.Equal(TestExecutionState.Pending, Steps(plan, 1)[0].State);
        // A skipped case does not fail the executable element.
        Assert.Equal(TestExecutionState.Passed, plan.ExecutableElements[0].State);
    }

    [Fact]
    public async Task Export_RunPlan_WritesXmlWithTheResults()
    {
        var plan = TestPlan.CreateFromTestProject(CreateProject());
        await Run(plan, new TestContext { Pick = { "A" } });
        // The folder and file name say where result.xml goes.
        var parameters = new List<KeyValuePair<string, string>>
        {
            new(ExportParameterKey.ExportFilePath, folder),
            new(ExportParameterKey.ExportFileName, "result.xml"),
            new(ExportParameterKey.XmlFileName, "data.xml"),
        };

        await Export(loader, plan, ExportFormat.Xml, parameters);

        var xml = System.Xml.Linq.XDocument.Load(Path.Combine(folder, "result.xml"));
        var steps = xml.Descendants("TestStepExecution").ToList();
        // Five step executions: the four from C1 and Info2 from C2.
        Assert.Equal(5, steps.Count);
        Assert.Equal("Show", steps[2].Element("TestStep")!.Element("DisplayName")!.Value);
        // Takes the last Value whose sibling Key is "FileContent", which holds the text the show
        // step read.
        Assert.Equal("file content", steps[2].Descendants("Value").Last(v => v.Parent!.Element("Key")!.Value == "FileContent").Value);
        Assert.Equal(TestExecutionState.Passed.GetDisplayName(),
            steps[2].Element("Results")!.Elements().First(r => r.Element("Key")!.Value == "State").Element("Value")!.Value);
        // No data.xml is left behind in the folder after the XML export.
        Assert.False(File.Exists(Path.Combine(folder, "data.xml")));
    }

    [Fact]
    public void Project_OpenHardwareStepSelection_SurvivesSaveAndLoad()
    {
        var project = new TestProject("P");
        project.AddEmptyHardware("HW");
        // TestSpecificationsAdd is the helper defined at the end of CoreRuleTests.
        var step = project.TestSpecificationsAdd().AddNewTestCase("C").AddNewTestStep("Open");
        var open = new OpenHardwareConnectionTestStepType(step);
        // Ticks the entry for the project's only hardware before the step type is put on the step.
        open.HardwareList.First().Selected = true;
        step.StepTypeObject = open;

        var loaded = SaveAndLoad(project, "hw.etbprj");

        var loadedStep = loaded.TestSpecifications[0].TestCases[0].TestSteps[0];
        // After loading, the list holds exactly one entry and it is still ticked.
        var selection = Assert.Single(((OpenHardwareConnectionTestStepType)loadedStep.StepTypeObject).HardwareList);
        Assert.True(selection.Selected);
        // The entry refers to the loaded project's own hardware object, not a separate copy.
        Assert.Same(loaded.Hardwares[0], selection.Hardware);
        Assert.Equal(Guid.Parse("{f61281cf-06a8-4db1-9475-4afbd9c20fc3}"), loadedStep.GetTestStepTypeMetadata().ID);
    }
}
