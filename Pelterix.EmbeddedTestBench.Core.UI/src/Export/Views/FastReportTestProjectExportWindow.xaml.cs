/*
 * Code-behind for the test project export window. The constructor checks its arguments, builds a
 * default export path, creates the view model, loads its saved settings and only then binds it as
 * DataContext. Handlers show save or open dialogs whose results replace the export, template or
 * XSD path, toggle the selection of every tree element, or cancel an export. The start handler
 * checks the paths and the selection, then awaits a TestProject export and maps each expected
 * exception type to a message box. On close, settings are saved and the export cancelled; Dispose
 * releases the view model.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Data;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;

using System.Diagnostics.CodeAnalysis;
using System.Windows;

using ExceptionMessages = Pelterix.EmbeddedTestBench.Core.Resources.ExceptionMessages;
using ExportFormat = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportFormat;
using ExportType = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportType;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.Views;

internal sealed partial class FastReportTestProjectExportWindow : Window, IDisposable
{
    /// <summary>
    /// Guards Dispose so that a second call does not dispose the view model again.
    /// </summary>
    private bool disposed;
    /// <summary>
    /// Shared by the handlers and the XAML bindings through DataContext.
    /// </summary>
    private readonly FastReportTestProjectExportViewModel viewModel;
    private readonly string defaultFileName;

    private FastReportTestProjectExportWindow()
    {
        InitializeComponent();
    }

    public FastReportTestProjectExportWindow(ITestProject testProject, string fileName, string exportTitle)
        : this()
    {
        ArgumentNullException.ThrowIfNull(testProject);
        ArgumentNullException.ThrowIfNull(fileName);
        ArgumentNullException.ThrowIfNull(exportTitle);

        // Null was handled above; here a name like "" or "   " is rejected with ArgumentException.
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(fileName));
        }

        if (string.IsNullOrWhiteSpace(exportTitle))
        {
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(exportTitle));
        }

        this.defaultFileName = fileName;

        // The default export file is in the test project PDF folder and ends in .xml; for example,
        // "Project1" becomes that folder plus Project1.xml.
        string defaultFilePath = Path.Combine(BasePath.REPORT_TESTPROJECT_PDF.FullPath, fileName + ".xml");
        viewModel = new FastReportTestProjectExportViewModel(testProject, defaultFilePath, exportTitle);

        // Settings are loaded before DataContext is assigned, so the bindings first read the
        // loaded values rather than the defaults.
        viewModel.LoadSettings();

        this.DataContext = viewModel;

        this.Closed += ExportWindow_OnClosed;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The view model is disposed only on the Dispose() path, where disposing is true; the flag is
    /// set either way.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                viewModel.Dispose();
            }

            disposed = true;
        }
    }

    /// <summary>
    /// Save dialog rooted at the test project PDF folder; the caller supplies the filter and
    /// default extension for the chosen format.
    /// </summary>
    private bool DisplaySaveFileDialogForExportFile([NotNullWhen(true)] out string? selectedFilePath, string filter, string fileExtension)
    {
        return UiDialogHelper.DisplayGenericSaveFileDialog(this,
                                                           EditorText.FastReportExportWindowGeneralButtonChangeFilePath,
                                                           fileExtension,
                                                           filter,
                                                           BasePath.REPORT_TESTPROJECT_PDF,
                                                           out selectedFilePath);
    }

    /// <summary>
    /// Open dialog for an .frx template rooted at the test project template folder; when it returns
    /// true, NotNullWhen(true) guarantees a non-null path.
    /// </summary>
    private bool DisplaySelectTemplateFileDialogForExportFile([NotNullWhen(true)] out string? selectedFilePath)
    {
        return UiDialogHelper.DisplayGenericOpenFileDialog(this,
                                                           EditorText.FastReportExportWindowGeneralButtonChangeFilePath,
                                                           ".frx",
                                                           EditorText.FastReportTemplateSelectionWindowGeneralFrxFilter,
                                                           BasePath.REPORT_TESTPROJECT_TEMPLATE,
                                                           out selectedFilePath);
    }

    /// <summary>
    /// The .xsd open dialog starts in the same test project template folder as the template dialog.
    /// </summary>
    private bool DisplaySelectXsdFileDialogForExportFile([NotNullWhen(true)] out string? selectedFilePath)
    {
        return UiDialogHelper.DisplayGenericOpenFileDialog(this,
                                                           EditorText.FastReportExportWindowGeneralButtonChangeFilePath,
                                                           ".xsd",
                                                           EditorText.FastReportTemplateSelectionWindowGeneralXsdFilter,
                                                           BasePath.REPORT_TESTPROJECT_TEMPLATE,
                                                           out selectedFilePath);
    }

    /// <summary>
    /// On close, settings are saved before the export is cancelled, so the paths and options are
    /// kept whether or not an export was running.
    /// </summary>
    private void ExportWindow_OnClosed(object? sender, EventArgs e)
    {
        viewModel.SaveSettings();
        viewModel.CancelExport();
    }

    private void OnChangeFilePathButtonClick(object sender, RoutedEventArgs e)
    {
        // Maps the current format to a save filter and extension: Pdf gives .pdf, Xml gives .xml,
        // and any other value gives empty strings.
        var fileType = viewModel.ExportFileFormat switch
        {
            ExportFormat.Pdf => (filter: EditorText.FastReportExportWindowGeneralPdfFilter,
                                 fileExtension: ".pdf"),
            ExportFormat.Xml => (filter: EditorText.FastReportExportWindowGeneralXmlFilter,
                                 fileExtension: ".xml"),
            _ => (filter: string.Empty, fileExtension: string.Empty),
        };

        // The path is replaced only when the dialog returns true; a cancelled dialog leaves the
        // earlier path in place.
        if (DisplaySaveFileDialogForExportFile(out var result, fileType.filter, fileType.fileExtension))
        {
            viewModel.ExportFilePath = result;
        }
    }

    private void OnChangeTemplateFilePathButtonClick(object sender, RoutedEventArgs e)
    {
        if (DisplaySelectTemplateFileDialogForExportFile(out var result))
        {
            viewModel.TemplateFilePath = result;
        }
    }

    private void OnChangeXsdFilePathButtonClick(object sender, RoutedEventArgs e)
    {
        if (DisplaySelectXsdFileDialogForExportFile(out var result))
        {
            viewModel.XsdFilePath = result;
        }
    }

    /// <summary>
    /// Only cancels the export; the window stays open and no settings are saved.
    /// </summary>
    private void OnCancelButtonClick(object sender, RoutedEventArgs e)
    {
        viewModel.CancelExport();
    }

    private void OnSelectAllButtonClick(object sender, RoutedEventArgs e)
    {
        viewModel.SetSelectedToAllElements(true);
    }

    private void OnDeselectAllButtonClick(object sender, RoutedEventArgs e)
    {
        viewModel.SetSelectedToAllElements(false);
    }

    /// <summary>
    /// As an async void event handler, this must catch the expected export failures itself; they
    /// are reported in message boxes owned by this window.
    /// </summary>
    private async void OnStartExportClicked(object sender, RoutedEventArgs e)
    {
        // The export path is required for every format, but the template and XSD paths only for
        // Pdf. For example, Xml with an empty template path passes, while Pdf with a relative
        // template path such as template.frx fails.
        if (   !Path.IsPathFullyQualified(viewModel.ExportFilePath)
            || (   viewModel.ExportFileFormat == ExportFormat.Pdf
                && (!Path.IsPathFullyQualified(viewModel.TemplateFilePath) || !Path.IsPathFullyQualified(viewModel.XsdFilePath))))
        {
            MessageBox.Show(this,
                            EditorText.FastReportExportWindowGeneralFilePathMissing,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

            return;
        }

        // Nothing checked in the tree means nothing to export, so the user gets a warning and no
        // export starts.
        if (viewModel.NoElementsSelectedForExport)
        {
            MessageBox.Show(this,
                            EditorText.FastReportExportWindowGeneralCannotExportNothingSelected,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);

            return;
        }

        try
        {
            // ConfigureAwait(true): the catch blocks show message boxes owned by this window, which
            // only its own (UI) thread may do.
            await viewModel.ExportSelectionAsync(ExportType.TestProject, viewModel.ExportHardware, viewModel.ExportKeys)
                           .ConfigureAwait(true);
        }
        catch (FileNotFoundException fnfEx)
        {
            // This catch precedes the IOException catch because FileNotFoundException is an
            // IOException; FileName is inserted into the message with invariant formatting.
            var message = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        ExceptionMessages.FileNotFoundFormat,
                                        fnfEx.FileName);

            MessageBox.Show(this,
                            message,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
        }
        catch (IOException)
        {
            // Other I/O failures are shown as the export file being inaccessible.
            MessageBox.Show(this,
                            EditorText.FastReportExportWindowGeneralExportFileNotAccessible,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
        }
        catch (ArgumentException)
        {
            // Argument errors from the export reuse the missing-path message shown by the check at
            // the top of this handler.
            MessageBox.Show(this,
                            EditorText.FastReportExportWindowGeneralFilePathMissing,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
        }
        catch (InvalidOperationException invalidOperationException)
        {
            MessageBox.Show(this,
                            invalidOperationException.Message,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
        }
        catch (FastReport.Utils.DataTableException)
        {
            // A FastReport data table failure is shown as an incorrect data source, in a box with
            // no owner window.
            MessageBox.Show(EditorText.FastReportExportWindowGeneralDataSourceIncorrect,
                            EditorText.FastReportExportWindowGeneralCannotExportTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
        }
    }
}
