/*
 * Holds the export window's state and turns it into one call of SimpleExporter. Derived classes
 * build the tree of CheckableElement nodes and map StoredSettings to the plan or project.
 * LoadSettings copies those stored settings into the path and format properties, and SaveSettings
 * writes them back. ExportSelectionAsync collects the ticked and mixed nodes, sorts their objects
 * by interface into a BasicExportDecider, builds the parameter list from the paths, and runs the
 * export with a fresh cancellation token that CancelExport and Dispose cancel.
 */
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Export;
using Pelterix.EmbeddedTestBench.Core.Export.Decider;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

/// <summary>
/// The export of a test plan or project as XML data or as PDF report through
/// <see cref="SimpleExporter" />: file paths, format and the elements ticked in the tree.
/// </summary>
internal abstract class FastReportExportViewModelBase : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// The whole plan or project is passed to the exporter together with the decider.
    /// </summary>
    private readonly IXmlExportable exportableObject;
    /// <summary>
    /// This is null until the first export, and each export replaces it.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource;
    private string exportFilePath;
    private string templateFilePath = string.Empty;
    private string xsdFilePath = string.Empty;
    private ExportFormat exportFileFormat = ExportFormat.Xml; // the windows' default target is an .xml file

    public event PropertyChangedEventHandler? PropertyChanged;

    public string ExportTitle { get; }

    public IReadOnlyList<CheckableElementBase> Elements { get; }

    public string ExportFilePath
    {
        get => exportFilePath;
        set => Set(ref exportFilePath, value, nameof(ExportFilePath));
    }

    public string TemplateFilePath
    {
        get => templateFilePath;
        set => Set(ref templateFilePath, value, nameof(TemplateFilePath));
    }

    public string XsdFilePath
    {
        get => xsdFilePath;
        set => Set(ref xsdFilePath, value, nameof(XsdFilePath));
    }

    public ExportFormat ExportFileFormat
    {
        get => exportFileFormat;
        set => Set(ref exportFileFormat, value, nameof(ExportFileFormat));
    }

    /// <summary>
    /// The formats offered in the window.
    /// </summary>
    public IReadOnlyList<ExportFormat> ExportFormats { get; } = Enum.GetValues<ExportFormat>();

    public bool ExportHardware { get; set; } = true;

    public bool ExportKeys { get; set; } = true;

    /// <summary>
    /// A mixed node counts as selected. An empty tree gives true.
    /// </summary>
    public bool NoElementsSelectedForExport => Elements.SelectMany(element => element.SelfAndDescendants()).All(element => element.IsChecked == false);

    protected FastReportExportViewModelBase(IXmlExportable exportableObject, string defaultFilePath, string exportTitle,
        IEnumerable<CheckableElementBase> elements)
    {
        this.exportableObject = exportableObject ?? throw new ArgumentNullException(nameof(exportableObject));
        // This path is kept unless LoadSettings finds a stored non-empty target.
        exportFilePath = defaultFilePath ?? throw new ArgumentNullException(nameof(defaultFilePath));
        ExportTitle = exportTitle ?? throw new ArgumentNullException(nameof(exportTitle));
        // Copying enumerates the derived class's lazy node queries once, so the ticks live on one
        // fixed set of nodes instead of being rebuilt on each enumeration.
        Elements = new List<CheckableElementBase>(elements).AsReadOnly();
    }

    /// <summary>
    /// The export settings kept with the exported plan or project.
    /// </summary>
    protected abstract IExportSettings StoredSettings { get; set; }

    /// <summary>
    /// Setting a top-level node sets its whole subtree, so this selects or clears every node.
    /// </summary>
    public void SetSelectedToAllElements(bool isSelected)
    {
        foreach (var element in Elements)
        {
            element.IsChecked = isSelected;
        }
    }

    /// <summary>
    /// Takes the paths and format last used with this plan or project.
    /// </summary>
    public void LoadSettings()
    {
        var settings = StoredSettings;
        // With nothing stored, the defaults and the constructor's path stay.
        if (settings is null)
        {
            return;
        }

        ExportFileFormat = settings.ExportFormat;
        TemplateFilePath = settings.FastReportTemplateRelativePath ?? string.Empty;
        XsdFilePath = settings.XsdSchemaRelativePath ?? string.Empty;
        // An empty stored target keeps the current ExportFilePath, while empty template and XSD
        // paths do overwrite the current ones.
        if (!string.IsNullOrEmpty(settings.ExportTargetRelativePath))
        {
            ExportFilePath = settings.ExportTargetRelativePath;
        }
    }

    /// <summary>
    /// Keeps the paths and format with the plan or project.
    /// </summary>
    public void SaveSettings()
    {
        // A new settings object replaces the stored one each time.
        StoredSettings = new ExportSettings(ExportFileFormat, false, TemplateFilePath, XsdFilePath, ExportFilePath);
    }

    /// <summary>
    /// This does nothing before the first export or after Dispose, because the source is null then.
    /// </summary>
    public void CancelExport() => cancellationTokenSource?.Cancel();

    /// <summary>
    /// Exports the ticked elements to <see cref="ExportFilePath" />.
    /// </summary>
    public async Task ExportSelectionAsync(ExportType exportType, bool exportHardware, bool exportKeys)
    {
        // Testing != false keeps mixed nodes too, so a run with only some of its steps ticked is
        // exported together with those steps.
        var checkedElements = Elements.SelectMany(element => element.SelfAndDescendants())
            .Where(element => element.IsChecked != false)
            .ToList();

        // Each Checked<T> call selects the nodes of one interface type, and a hardware node
        // matches none of these eight types.
        var decider = new BasicExportDecider(
            Checked<ITestSpecification>(checkedElements),
            Checked<ITestSpecificationExecution>(checkedElements),
            Checked<ITestSpecificationExecutionRun>(checkedElements),
            Checked<ITestCase>(checkedElements),
            Checked<ITestCaseExecution>(checkedElements),
            Checked<ITestCaseExecutionRun>(checkedElements),
            Checked<ITestStep>(checkedElements),
            Checked<ITestStepExecution>(checkedElements),
            exportType,
            exportHardware,
            exportKeys);

        // For example, C:\Reports\plan.pdf gives the folder C:\Reports, the file plan.pdf and the
        // data file plan_data.xml. A null directory becomes empty text.
        var folder = Path.GetDirectoryName(ExportFilePath) ?? string.Empty;
        var fileName = Path.GetFileName(ExportFilePath);
        var parameters = new List<KeyValuePair<string, string>>
        {
            new(ExportParameterKey.ExportFilePath, folder),
            new(ExportParameterKey.ExportFileName, fileName),
            new(ExportParameterKey.FastReportTemplatePath, TemplateFilePath),
            // The data XML beside the target: the PDF is made from it, an XML export copies it to the target and deletes
            // it, so it must never be the target itself.
            new(ExportParameterKey.XmlFileName, Path.GetFileNameWithoutExtension(fileName) + "_data.xml"),
            new(ExportParameterKey.XsdFileName, XsdFilePath),
            new(ExportParameterKey.CreateXsdFile, false.ToString()),
        };

        // The previous export's source is disposed and replaced, so CancelExport reaches only the
        // newest export.
        cancellationTokenSource?.Dispose();
        cancellationTokenSource = new CancellationTokenSource();

        // ConfigureAwait(false) lets the rest of this method resume without returning to the UI
        // context.
        await new SimpleExporter()
            .Export(UiPluginLoaderProvider.GetUiPluginLoader(), exportableObject, ExportFileFormat, decider, parameters, cancellationTokenSource.Token)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// OfType tests the closed generic type, so only nodes built as CheckableElement&lt;T&gt; for
    /// exactly this T match. The result is a lazy query over the list.
    /// </summary>
    private static IEnumerable<T> Checked<T>(IEnumerable<CheckableElementBase> elements) where T : notnull
        => elements.OfType<CheckableElement<T>>().Select(element => element.Element);

    /// <summary>
    /// There is no equality check, so every assignment raises PropertyChanged, even when the value
    /// is unchanged.
    /// </summary>
    private void Set<T>(ref T field, T value, string propertyName)
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A running export is cancelled before its source is disposed, and nulling the field makes a
    /// second call do nothing.
    /// </summary>
    public void Dispose()
    {
        cancellationTokenSource?.Cancel();
        cancellationTokenSource?.Dispose();
        cancellationTokenSource = null;
    }
}
