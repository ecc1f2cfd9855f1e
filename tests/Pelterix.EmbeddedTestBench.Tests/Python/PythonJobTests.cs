/*
 * Runs the Python plugin's script step as the plan file would, and checks how it behaves. Run
 * builds a project with one "Measure" step of that type, which is created through the step type
 * provider and configured through dynamic because the plugin's types are not referenced at compile
 * time. Run then saves the plan, loads it back and executes it. Progress messages are collected
 * into a list, and the executed step is returned for its state, result and detail data. Export
 * writes the results as XML to check the table and graph output. Other tests reach discovery and
 * the command-line argument by reflection. The shared static loader means setting changes are seen
 * by later tests.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Export;
using Pelterix.EmbeddedTestBench.Core.Export.Decider;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.Python;

/// <summary>
/// The Python plugin as the loader loads it from Plugins/Python: a plan step "Python Script" runs
/// examples/python/measure.py with the machine's python3, saved and loaded as the command-line program does.
/// </summary>
public sealed class PythonJobTests : IDisposable
{
    /// <summary>
    /// The key of the Python script step type in the provider's cache.
    /// </summary>
    private const string PythonScriptStep = "{6C9596B7-9429-4041-96CC-F7F926240322}";
    /// <summary>
    /// Static, so all tests in the class share one loader and one set of plugin settings objects.
    /// </summary>
    private static readonly IInternalPluginLoader Loader = PluginLoaderProvider.GetPluginLoader();
    private readonly string folder = Directory.CreateTempSubdirectory("etb-python").FullName;
    /// <summary>
    /// Every status message from the run, in the order it was reported.
    /// </summary>
    private readonly List<string> messages = new();

    public PythonJobTests()
    {
        ServiceLocator.Set<ITestStepTypeProvider>(Loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(Loader.GetHardwareTypeProvider());
    }

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Picks the Python plugin's settings by type name. Single throws if none or more than one
    /// match.
    /// </summary>
    private static IPluginSettings Settings => Loader.GetPluginSettings().Single(s => s.GetType().Name == "PythonPluginSettings");

    /// <summary>
    /// Runs the example script with all loaded plugin settings. The arguments are handed to the
    /// script in order.
    /// </summary>
    private Task<(TestPlan Plan, TestStepExecution Step)> Run(params string[] arguments) => Run("python/measure.py", Loader.GetPluginSettings(), arguments);

    private async Task<(TestPlan Plan, TestStepExecution Step)> Run(string script, IReadOnlyList<IPluginSettings> settings, params string[] arguments)
    {
        var project = new TestProject("P");
        project.AddEmptyTestSpecification("S");
        var step = project.TestSpecifications[0].AddNewTestCase("C").AddNewTestStep("Measure");
        // The step is kept from aborting on failure, so failing scripts still leave a state and a
        // result to check.
        step.IsAbortOnFailure = false;
        dynamic python = Loader.GetTestStepTypeProvider().GetFromCache(Guid.Parse(PythonScriptStep)).CreateTestStepType(step);
        python.PythonScript = script;
        // The enum type comes from the plugin's assembly by name, and its "TableAndGraph" value is
        // parsed from text.
        python.DetailResultViewType = (dynamic)Enum.Parse(((object)python).GetType().Assembly.GetType("Pelterix.EmbeddedTestBench.Plugin.Python.Enums.DetailViewType")!, "TableAndGraph");
        // Each argument is wrapped with its position, for example "1" at 0 and "2" at 1.
        for (int i = 0; i < arguments.Length; i++) python.ArgumentList.Add(new SingleArgumentWrapper("argument", arguments[i], i));
        step.StepTypeObject = python;

        var path = Path.Combine(folder, "plan.etbtpl");
        // The save reference is disposed before the file is opened again for loading.
        using (var reference = new OpenedItemReference<TestPlan>(TestPlan.CreateFromTestProject(project), path, ProjectFileSaveOptions.None, Loader))
        {
            reference.Save(true, false);
        }

        using var loaded = new OpenedItemReference<TestPlan>(path, Loader);
        var plan = loaded.Load();
        var reporter = new CurrentThreadProgressReporter();
        // The list is filled under a lock so that messages are added one at a time.
        reporter.ProgressChanged += (_, progress) => { lock (messages) messages.Add(progress.StatusMessage); };
        // The same object serves as the execution context and as the signal awaiter.
        var context = new Context(settings);
        await plan.ExecuteAsync(context, context, new TestExecutionTraceWriter(), reporter, CancellationToken.None);
        var run = (TestCaseExecutionRun)plan.ExecutableElements[0].TestSpecificationExecutionRuns[0].TestCases[0].TestCaseExecutionRuns[0];
        return (plan, (TestStepExecution)run.TestSteps[0]);
    }

    [Fact]
    public async Task Plan_RunsTheScript_ItsLinesBecomeMessagesAndItsRowsAreExportedAsTableAndGraph()
    {
        // With "3", the script reports 3 points up to 1.5 V, and the step's detail data holds 3
        // rows.
        var (plan, step) = await Run("3");

        Assert.Equal(TestExecutionState.Passed, step.State);
        Assert.Contains("Measuring 3 points", messages);
        Assert.Contains("Measured 3 points up to 1.5 V", messages);
        Assert.Equal(3, (int)((dynamic)step.TestStep.StepTypeObject).DetailResult.Data.Count);
        var xml = await Export(plan);
        Assert.Contains("1.500", xml);
        Assert.Contains("Voltage", xml);
        Assert.Contains("svg", xml);
    }

    [Fact]
    public async Task Script_ExitingWithNonZeroCode_FailsTheStepWithItsErrorOutput()
    {
        // The second argument makes the example script exit with code 2. Its error output then
        // becomes the step's actual result.
        var (_, step) = await Run("1", "2");

        Assert.Equal(TestExecutionState.Failed, step.State);
        Assert.Contains("measurement failed on purpose (exit code 2)", step.ActualResult);
    }

    [Fact]
    public async Task Script_WritingMoreErrorOutputThanAPipeHolds_EndsAndFailsWithIt()
    {
        var script = Path.Combine(folder, "flood.py");
        // Writes 200000 bytes plus "end" to standard error, more than a pipe buffer holds, and
        // then exits with 1.
        File.WriteAllText(script, "import sys\nsys.stderr.write('e' * 200000 + 'end')\nsys.exit(1)\n");

        // The 60-second limit turns a step that stops responding into a test failure rather than a
        // hang.
        var (_, step) = await Run(script, Loader.GetPluginSettings()).WaitAsync(TimeSpan.FromSeconds(60));

        Assert.Equal(TestExecutionState.Failed, step.State);
        // "eend" is the tail of the output, so the whole stream was read through to its end.
        Assert.Contains("eend", step.ActualResult);
    }

    [Fact]
    public async Task Rows_ShortOrNotNumbers_AreLeftOutOfTheGraphAndTheExportGoesOn()
    {
        var script = Path.Combine(folder, "rows.py");
        // The script loads the helpers from examples/python/measure.py and connects to the two
        // names in argv[1], for example "[a,b]". It then sends a header and four rows. "2.000"
        // lacks its second column and "n/a" is not a number.
        File.WriteAllText(script, $$"""
            import sys
            sys.path.insert(0, "{{Path.Combine(new Context([]).ProjectFolder, "python")}}")
            from measure import connect, send, drain
            actual, detail = (connect(name) for name in sys.argv[1].strip("[]").split(","))
            send(detail, "[Voltage, V, Red][Current, A, Blue]\n1.000\t0.100\n2.000\nn/a\t0.300\n4.000\t0.400\n")
            drain(actual)
            drain(detail)
            """);

        var (plan, step) = await Run(script, Loader.GetPluginSettings());

        Assert.Equal(TestExecutionState.Passed, step.State);
        var xml = await Export(plan);
        Assert.Contains("svg", xml);
        // "4.000" is the last good row, so the export went on past the two bad rows.
        Assert.Contains("4.000", xml);
    }

    [Fact]
    public async Task Plan_RunWithoutPythonPluginSettings_UsesTheInterpreterFound()
    {
        // With no plugin settings at all, the step still finds an interpreter. Two points give 1.0
        // V.
        var (_, step) = await Run("python/measure.py", Array.Empty<IPluginSettings>(), "2");

        Assert.Equal(TestExecutionState.Passed, step.State);
        Assert.Contains("Measured 2 points up to 1.0 V", messages);
    }

    [Fact]
    public void Discovery_InterpreterWithAReleaseCandidateVersion_IsTreatedAsNotFound()
    {
        var bin = Directory.CreateDirectory(Path.Combine(folder, "bin")).FullName;
        foreach (var name in new[] { "python3", "python" })
        {
            // Both fake interpreters print a release-candidate version string when run.
            File.WriteAllText(Path.Combine(bin, name), "#!/bin/sh\necho Python 3.12.0rc1\n");
            File.SetUnixFileMode(Path.Combine(bin, name), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        var path = Environment.GetEnvironmentVariable("PATH");
        // Prepending the folder makes the fakes the first python3 and python found on PATH.
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
        try
        {
            // The retriever type is internal to the plugin, so it is created and called by
            // reflection.
            var retriever = Activator.CreateInstance(Settings.GetType().Assembly.GetType("Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper.PythonInformationRetriever")!)!;

            Assert.Empty((System.Collections.IEnumerable)retriever.GetType().GetMethod("GetPythonEnvironments")!.Invoke(retriever, null)!);
        }
        finally
        {
            // PATH is process-wide, so it is put back even if the assertion throws.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public async Task PythonExecutableArgument_NamingTheInterpreterOnPath_PicksItsVersion()
    {
        // The plugin with this identifier offers exactly one command-line argument, which names
        // the Python executable.
        var argument = Loader.LoadedPlugins.Single(p => p.Identifier == Guid.Parse("ced9b404-846f-4883-8da0-ac2ff566c736")).GetCliProvider().GetCommandLineArguments().Single();
        // Splits PATH on ':' as on Unix and takes the first folder that holds python3.
        var python3 = Environment.GetEnvironmentVariable("PATH")!.Split(':').Select(d => Path.Combine(d, "python3")).First(File.Exists);
        var version = Settings.GetType().GetProperty("PythonVersion")!;
        var found = version.GetValue(Settings);
        // The version is cleared so the final check shows that the argument set it again to the
        // same value.
        version.SetValue(Settings, null);

        Assert.True(argument.ValidateArgumentValue(python3).IsValid);
        await argument.ExecuteArgument(python3, Loader.GetPluginSettings());

        Assert.Equal(found, version.GetValue(Settings));
    }

    private async Task<string> Export(TestPlan plan)
    {
        // Flattens the plan into its specification runs, cases and case runs. The decider takes
        // each level as a separate list.
        var specRuns = plan.ExecutableElements.SelectMany(e => e.TestSpecificationExecutionRuns).ToList();
        var cases = specRuns.SelectMany(r => r.TestCases).ToList();
        var caseRuns = cases.SelectMany(c => c.TestCaseExecutionRuns).Cast<TestCaseExecutionRun>().ToList();
        var decider = new BasicExportDecider(plan.ExecutableElements.Select(e => e.TestSpecification), plan.ExecutableElements, specRuns,
            cases.Select(c => c.TestCase), cases, caseRuns, caseRuns.SelectMany(r => r.TestSteps.Select(s => s.TestStep)),
            caseRuns.SelectMany(r => r.TestSteps), ExportType.TestPlan, true, true);
        var parameters = new List<KeyValuePair<string, string>>
        {
            new(ExportParameterKey.ExportFilePath, folder),
            new(ExportParameterKey.ExportFileName, "result.xml"),
            new(ExportParameterKey.XmlFileName, "data.xml"),
        };
        // Writes result.xml into the test's folder, and the caller reads that file back as the
        // exported text.
        await new SimpleExporter().Export(Loader, plan, ExportFormat.Xml, decider, parameters, CancellationToken.None);
        return File.ReadAllText(Path.Combine(folder, "result.xml"));
    }

    /// <summary>Runs with the given plugin settings in examples/, the project folder the command line gives examples/python/*.etbtpl.</summary>
    private sealed class Context(IReadOnlyList<IPluginSettings> settings) : ITestExecutionContext, ISignalAwaiter
    {
        /// <summary>
        /// Five levels up from the test binaries is the repository root, so the project folder is
        /// its examples folder.
        /// </summary>
        public string ProjectFolder { get; } = Path.Combine(AppContext.BaseDirectory, "../../../../../examples");
        public IReadOnlyList<IPluginSettings> Settings => settings;
        public ISignalAwaiter GetAwaiter() => this;
        /// <summary>
        /// Waiting ends at once, the prompts do nothing, and every repeat question answers false,
        /// so the plan runs once with no interaction.
        /// </summary>
        public Task Wait(CancellationToken cancellationToken) => Task.CompletedTask;
        public void RequestValues(string title, IEnumerable<IRequestableValue> valuesToRequest, CancellationToken cancellationToken) { }
        public void SelectCheckboxValues(string title, string descriptionText, Bitmap? image, ObservableCollection<ISelectableValue> selectableValues, CancellationToken cancellationToken) { }
        public void SelectRadioButtonValues(string title, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> radioButtonValues, CancellationToken cancellationToken) { }
        public void SelectButtonValues(string name, string stepDescription, Bitmap? selectedImage, ObservableCollection<ISelectableValue> buttonValues, CancellationToken cancellationToken) { }
        public bool RepeatTestSpecificationOnDemand(string specName) => false;
        public bool RepeatTestCaseOnDemand(string caseName) => false;
        public bool RepeatTestCaseWithoutDemand(string caseName, bool stopRepeating) => false;
        public bool RepeatTeastCaseNumbered(string caseName, int selectedRepeats, int currentRepeat) => false;
        public bool RepeatTestSpecificationWithoutDemand(string specificationName, bool stopRepeating) => false;
        public bool RepeatTeastSpecificationNumbered(string caseName, int selectedRepeats, int currentRepeat) => false;
        public void ShowFileContend(string title, string infoText, string fileContent, Bitmap? selectedImage, CancellationToken cancellationToken) { }
    }
}
