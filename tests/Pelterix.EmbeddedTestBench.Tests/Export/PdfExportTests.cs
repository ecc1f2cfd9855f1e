/*
 * Checks the PDF output of two export paths. One is an executed run plan, exported through
 * CoreJobTests.Export with command-line style parameters. The other is a project, exported through
 * SimpleExporter with a BasicExportDecider. Both use templates and schemas from the repository's
 * examples folder and write into a temporary folder per test. Each test then reads the PDF bytes
 * as Latin-1 and looks for text-show operands holding the expected strings. The constructor
 * registers the loader's step and hardware type providers with ServiceLocator before any project
 * is built.
 */
using System.Text;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Export;
using Pelterix.EmbeddedTestBench.Core.Export.Decider;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Tests.Cli;
using Pelterix.EmbeddedTestBench.Tests.Core;
using Xunit;
using ExportFormat = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportFormat;

namespace Pelterix.EmbeddedTestBench.Tests.Export;

/// <summary>
/// The PDF reports: a run plan exported through SimpleExporter with the parameters the command line passes and the
/// example template and schema (examples/report.frx, examples/testplan.xsd); a project exported as the editor's
/// project export does, with examples/project-report.frx and examples/testproject.xsd.
/// </summary>
public sealed class PdfExportTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own folder, which
    /// Dispose deletes recursively.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("etb-pdf").FullName;
    private readonly IInternalPluginLoader loader = PluginLoaderProvider.GetPluginLoader();

    public PdfExportTests()
    {
        ServiceLocator.Set<ITestStepTypeProvider>(loader.GetTestStepTypeProvider());
        ServiceLocator.Set<IHardwareTypeProvider>(loader.GetHardwareTypeProvider());
    }

    public void Dispose() => Directory.Delete(folder, true);

    private static string Example(string name)
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binary folder to the folder that holds EmbeddedTestBench.slnx. If
        // no ancestor has the file, directory becomes null and the loop throws a
        // NullReferenceException.
        while (!File.Exists(Path.Combine(directory!.FullName, "EmbeddedTestBench.slnx")))
        {
            directory = directory.Parent;
        }

        return Path.Combine(directory.FullName, "examples", name);
    }

    [Fact]
    public async Task Export_RunPlanAsPdf_WritesThePlanRows()
    {
        var project = new TestProject("P");
        project.AddEmptyTestSpecification("Power supply");
        var testCase = project.TestSpecifications[0].AddNewTestCase("Voltage (5 V) check");
        var wait = testCase.AddNewTestStep("Settle");
        // A 1 ms wait keeps the run short while still giving the plan one executed step whose
        // Passed state can be printed.
        wait.StepTypeObject = new WaitTestStepType(TimeUnit.Milliseconds, 1, wait);
        var plan = TestPlan.CreateFromTestProject(project);
        var context = new TestContext();
        // The plan has to be executed before the export, or the report would have no run state to
        // show.
        await plan.ExecuteAsync(context, context, new TestExecutionTraceWriter(), new CurrentThreadProgressReporter(), CancellationToken.None);

        // Export parameters are string pairs, so CreateXsdFile is passed as the text of the bool.
        await CoreJobTests.Export(loader, plan, ExportFormat.Pdf, new List<KeyValuePair<string, string>>
        {
            new(ExportParameterKey.ExportFilePath, folder),
            new(ExportParameterKey.ExportFileName, "export.pdf"),
            new(ExportParameterKey.FastReportTemplatePath, Example("report.frx")),
            new(ExportParameterKey.XmlFileName, "testplan_tmp.xml"),
            new(ExportParameterKey.XsdFileName, Example("testplan.xsd")),
            new(ExportParameterKey.CreateXsdFile, false.ToString()),
        });

        // Latin-1 maps every byte to one char, so the binary PDF can be searched as text without
        // decoding errors. Only text written as uncompressed literal strings can be found this
        // way.
        var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(folder, "export.pdf")));
        Assert.StartsWith("%PDF-1.4", pdf);
        Assert.Contains("(Power supply) Tj", pdf);
        // In a PDF literal string, parentheses are escaped with backslashes, so "(5 V)" appears as
        // \(5 V\).
        Assert.Contains("(Voltage \\(5 V\\) check) Tj", pdf);
        Assert.Contains("(Settle) Tj", pdf);
        Assert.Contains("(Passed) Tj", pdf);
    }

    [Fact]
    public async Task Export_ProjectAsPdf_WritesTheProjectRows()
    {
        var project = new TestProject("Board test");
        project.AddEmptyHardware("Sample device");
        var hardware = (Hardware)project.Hardwares[0];
        // The hardware type object exists only after the metadata is set, and its type lives in a
        // plugin assembly, so the port is set through dynamic.
        hardware.HardwareTypeMetadata = loader.GetHardwareTypeProvider().GetFromCache(Guid.Parse(CliExamples.SampleHardwareTypeId));
        ((dynamic)hardware.HardwareTypeObject).ComPortName = "/dev/ttyBOARD";
        var key = new Key { Name = "REQ-42", Identifier = "R42" };
        project.Keys.Add(key);
        project.AddEmptyTestSpecification("Power supply");
        var voltage = project.TestSpecifications[0].AddNewTestCase("Voltage check");
        voltage.SelectedKeys.Add(key);
        var wait = voltage.AddNewTestStep("Settle");
        wait.StepTypeObject = new WaitTestStepType(TimeUnit.Milliseconds, 250, wait);
        project.TestSpecifications[0].AddNewTestCase("Current check").AddNewTestStep("Note");

        // What FastReportTestProjectExportViewModel passes with every element ticked.
        var specifications = project.TestSpecifications.ToList();
        var cases = specifications.SelectMany(s => s.TestCases).ToList();
        // The execution and run collections are empty and the type is ExportType.TestProject, so
        // only the project definition is exported, with no run results.
        var decider = new BasicExportDecider(specifications, Array.Empty<ITestSpecificationExecution>(), Array.Empty<ITestSpecificationExecutionRun>(),
            cases, Array.Empty<ITestCaseExecution>(), Array.Empty<ITestCaseExecutionRun>(), cases.SelectMany(c => c.TestSteps),
            Array.Empty<ITestStepExecution>(), ExportType.TestProject, true, true);
        await new SimpleExporter().Export(loader, project, ExportFormat.Pdf, decider, new List<KeyValuePair<string, string>>
        {
            new(ExportParameterKey.ExportFilePath, folder),
            new(ExportParameterKey.ExportFileName, "project.pdf"),
            new(ExportParameterKey.FastReportTemplatePath, Example("project-report.frx")),
            new(ExportParameterKey.XmlFileName, "project_data.xml"),
            new(ExportParameterKey.XsdFileName, Example("testproject.xsd")),
            new(ExportParameterKey.CreateXsdFile, false.ToString()),
        }, CancellationToken.None);

        var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(folder, "project.pdf")));
        // Each string must be a whole text-show operand. A template that splits a field across
        // text runs, or joins it with other text, fails this check even if the page looks right.
        foreach (var text in new[] { "Board test", "Sample device", "/dev/ttyBOARD", "REQ-42", "Power supply", "Voltage check", "Settle", "Waiting time", "250", "Current check", "Note" })
        {
            Assert.Contains($"({text}) Tj", pdf);
        }
    }
}
