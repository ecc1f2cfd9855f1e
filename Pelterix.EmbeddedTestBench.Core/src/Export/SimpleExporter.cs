using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Resources;
using FastReport.Export;
using FastReport.Export.Pdf;
using FastReport;
using FastReport.Data;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Core.Export;

using Enums = Pelterix.EmbeddedTestBench.Core.Enums.Enums;

/// <summary>
///     The exporter exports a data object, that contains a test result, to an XML file, containing the report of the test
///     result.
/// </summary>
public class SimpleExporter : IExporter
{
    /// <summary>
    /// The writer and the image counter are per-instance state, so one instance can run only one
    /// export at a time. The counter is never reset in this class, so image numbers keep rising
    /// across exports.
    /// </summary>
    private int indexCounter;
    private XmlWriter? writer;

    /// <summary>
    /// This is a post-increment, so the first image gets index 0 and each later read returns one
    /// more than the previous.
    /// </summary>
    private int CounterAndIncrease => indexCounter++;

    /// <summary>
    ///     Exports the template asynchronously.
    /// </summary>
    /// <param name="template">The template.</param>
    /// <param name="resultStream">The result stream.</param>
    /// <param name="exportBase">The export base.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns></returns>
    private static async Task ExportInternal(Report template, Stream resultStream, ExportBase exportBase,
        CancellationToken cancellationToken)
    {
        // Preparing the report can take a while, so it runs on the thread pool. Its result is only
        // inspected in the debugger branch below.
        bool canPrepared = await Task.Run(template.Prepare).ConfigureAwait(false);

        // inspired by: https://www.fast-report.com/en/product/fast-report-net/faq/html/251-problems-with-prepared-report-text.html
        if (Debugger.IsAttached)
        {
            if (canPrepared)
            {
                // GetTempFileName creates an empty .tmp file. Changing the extension gives a
                // separate path, which OpenOrCreate then creates.
                string fileName = Path.ChangeExtension(Path.GetTempFileName(), ".fpx");
                using (FileStream fileStream = new(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite,
                           FileShare.None))
                {
                    template.SavePrepared(fileStream);
                }

                Trace.TraceInformation($"Saved prepared report to: \"{fileName}\".");
            }
            else
            {
                Trace.TraceError("The report was not successfully prepared!");
            }
        }

        // The token is only checked before the task starts. Once Export is running, cancelling the
        // token does not stop it.
        await Task.Run(() => template.Export(exportBase, resultStream), cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    ///     Creates the XML data.
    /// </summary>
    /// <param name="xmlExportable">The XML exportable.</param>
    /// <param name="exportElementDecider">The export element decider.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="xmlFileName">Name of the XML file.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    private void CreateXmlData(IXmlExportable xmlExportable, IExportElementDecider exportElementDecider,
        ICollection<KeyValuePair<string, string>> parameters, string xmlFileName,
        CancellationToken cancellationToken)
    {
        // If the key is missing, FirstOrDefault returns a default pair whose Value is null, so the
        // check below throws. If a key appears more than once, the first entry wins.
        var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.ExportFilePath).Value;
        ArgumentException.ThrowIfNullOrEmpty(exportFilePath, nameof(exportFilePath));
        using (var fileStream = new FileStream(Path.Combine(exportFilePath, xmlFileName), FileMode.Create))
        {
            XmlWriterSettings settings = new() { Indent = true };
            // The writer field must be set here before WriteToXml runs, because the exportable
            // calls back into this class's Create* and Start/End methods, and they all write
            // through this field.
            writer = XmlWriter.Create(fileStream, settings);
            xmlExportable.WriteToXml(exportElementDecider, parameters, this, cancellationToken);
            // Flush must run before the using block disposes the file stream. Otherwise text still
            // buffered in the writer never reaches the file, and the XML is cut short.
            writer.Flush();
        }
    }

    /// <summary>
    ///     Creates the XSD (XML-Schema) data.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    private static void CreateXsdData(ICollection<KeyValuePair<string, string>> parameters,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // This method reads the XML back from disk, so it must run only after CreateXmlData has
        // closed the file.
        var filePath = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.ExportFilePath).Value;
        string? xmlFileName = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.XmlFileName).Value;
        ArgumentException.ThrowIfNullOrEmpty(filePath, nameof(filePath));
        ArgumentException.ThrowIfNullOrEmpty(xmlFileName, nameof(xmlFileName));
        using (var reader = XmlReader.Create(Path.Combine(filePath, xmlFileName)))
        {
            XmlSchemaInference schemaInference = new();
            // Inference can return several schemas, for example one per namespace. The loop below
            // writes all of them, one after another, into the same file.
            XmlSchemaSet schemaSet = schemaInference.InferSchema(reader);
            // For example, "report.xml" becomes "report.xsd". The PDF branch does not use this
            // derived name; it reads the XsdFileName parameter instead.
            var xsdFileName = Path.ChangeExtension(xmlFileName, ".xsd");
            ArgumentNullException.ThrowIfNull(xsdFileName, nameof(xsdFileName));
            using (var fileStream = new FileStream(Path.Combine(filePath, xsdFileName), FileMode.Create))
            {
                XmlWriterSettings settings = new() { Indent = true };
                using (XmlWriter xmlWriter = XmlWriter.Create(fileStream, settings))
                {
                    foreach (XmlSchema schema in schemaSet.Schemas())
                    {
                        schema.Write(xmlWriter);
                    }
                }
            }
        }
    }

    /// <inheritdoc cref="IExporter.Export" />
    public async Task Export(ILoadedPluginsManager pluginsManager,
        IXmlExportable exportableObject, Enums.ExportFormat exportFormat, IExportElementDecider exportElementDecider,
        ICollection<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(pluginsManager, nameof(pluginsManager));
        ArgumentNullException.ThrowIfNull(exportableObject, nameof(exportableObject));
        ArgumentNullException.ThrowIfNull(exportElementDecider, nameof(exportElementDecider));
        var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.ExportFilePath).Value;
        ArgumentException.ThrowIfNullOrEmpty(exportFilePath, nameof(exportFilePath));
        // The folder must exist before CreateXmlData opens its file in it. The call does nothing
        // if the folder is already there.
        Directory.CreateDirectory(exportFilePath);
        var exportFileName = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.ExportFileName).Value;
        // Only null is rejected here. An empty file name makes the combined path equal the export
        // folder itself.
        ArgumentNullException.ThrowIfNull(exportFileName, "exFile");
        var exportFileFullName = Path.Combine(exportFilePath, exportFileName);
        var xmlFileName = parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.XmlFileName).Value;
        ArgumentNullException.ThrowIfNull(xmlFileName, nameof(xmlFileName));
        // The XML file must exist on disk before either format branch runs. The PDF branch binds
        // the template to it, and the XML branch copies it.
        CreateXmlData(exportableObject, exportElementDecider, parameters, xmlFileName, cancellationToken);
        try
        {
            // Convert.ToBoolean returns false for a null value, so a missing parameter means no
            // XSD. It accepts "true"/"false" in any case. Any other text throws a FormatException,
            // which is caught below and also skips the XSD.
            if (Convert.ToBoolean(parameters.FirstOrDefault(x => x.Key == Enums.ExportParameterKey.CreateXsdFile).Value,
                    CultureInfo.InvariantCulture))
            {
                CreateXsdData(parameters, cancellationToken);
            }
        }
        catch (FormatException)
        {
            //Expected: parameter does not contain value or it is no bool!!!
        }

        if (exportFormat == Enums.ExportFormat.Pdf) // Create a Pdf result
        {
            using (FileStream pdfFileStream = new(exportFileFullName, FileMode.Create, FileAccess.ReadWrite,
                       FileShare.None))
            {
                var templateFile = parameters
                    .FirstOrDefault(x => x.Key == Enums.ExportParameterKey.FastReportTemplatePath).Value;
                ArgumentException.ThrowIfNullOrEmpty(templateFile, "FastReport Template File");
                using (var fastReportFile = Report.FromFile(templateFile)) //Load the FastReport-Template
                {
                    var xmlFileFullName = Path.Combine(exportFilePath, xmlFileName);
                    var xsdFileName = parameters
                        .FirstOrDefault(x => x.Key == Enums.ExportParameterKey.XsdFileName)
                        .Value;
                    ArgumentException.ThrowIfNullOrEmpty(xsdFileName, "scheme file");
                    xsdFileName = Path.Combine(exportFilePath, xsdFileName);
                    if (!File.Exists(xmlFileFullName))
                    {
                        throw new FileNotFoundException("File not found", xmlFileFullName);
                    }

                    // The XSD file name is combined with exportFilePath. A relative name is
                    // resolved against the export folder; a full path is used as given.
                    if (!File.Exists(xsdFileName))
                    {
                        throw new FileNotFoundException("File not found", xsdFileName);
                    }

                    if (fastReportFile.Dictionary.Connections.Count == 0)
                    {
                        throw new InvalidOperationException("Missing connection in fastreport template");
                    }

                    // Only the first connection is rebound. The template's first connection must
                    // be an XmlDataConnection, or the null-forgiving access on the next line
                    // throws.
                    var xmlDataConnection = fastReportFile.Dictionary.Connections[0] as XmlDataConnection;
                    xmlDataConnection!.XmlFile = xmlFileFullName;
                    xmlDataConnection.XsdFile = xsdFileName;

                    using (PDFExport pdfExport = new())
                    {
                        // The export is awaited inside both using blocks, so the PDF stream and
                        // the exporter stay open until rendering has finished.
                        await ExportInternal(fastReportFile, pdfFileStream, pdfExport, cancellationToken)
                            .ConfigureAwait(false);
                    }
                }
            }
        }
        else if (exportFormat == Enums.ExportFormat.Xml) //create a Xml-Result
        {
            var xmlFile = Path.Combine(exportFilePath, xmlFileName);
            // Overwrite is allowed, so an earlier report with the same name is replaced. The
            // intermediate XML is then removed, leaving only the exported copy.
            File.Copy(xmlFile, exportFileFullName, true);
            File.Delete(xmlFile);
        }
    }

    /// <summary>
    ///     Creates the key-image-caption entries.
    /// </summary>
    /// <param name="name">The key name.</param>
    /// <param name="value">The key value.</param>
    /// <param name="caption">The key caption.</param>
    /// <param name="image">The key image.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateKeyImageCaptionEntries(string name, string value, string caption, Image? image,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        writer!.WriteStartElement(StringLUT.Export_TestStepSpecificParameter);
        writer.WriteElementString(StringLUT.Export_Key, name);
        writer.WriteElementString(StringLUT.Export_Caption, caption);
        // The Value element is always written empty here. The image path goes into a separate
        // element below.
        writer.WriteElementString(StringLUT.Export_Value, string.Empty);

        if (image != null)
        {
            // For example, the third image saved by this instance gets the suffix "2" before its
            // file ending.
            var imageFileName = StringLUT.Export_Image_ +
                                CounterAndIncrease.ToString(CultureInfo.InvariantCulture);
            // The file ending follows only the runtime type. Image.Save(string) picks the format
            // from the image itself, not from this ending.
            if (image is Bitmap)
            {
                imageFileName += StringLUT.BmpFileEnding;
            }
            else
            {
                imageFileName += StringLUT.JpgFileEnding;
            }

            // The value parameter is used as the base directory, and images go into an
            // Export_Images subfolder beneath it.
            var imageFullFileName = Path.Combine(value, StringLUT.Export_Images, imageFileName);
            var imageDirectory = Path.GetDirectoryName(imageFullFileName);
            // GetDirectoryName is not null here because the combined path always has a directory
            // part. CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(imageDirectory!);
            image.Save(imageFullFileName);
            writer.WriteElementString(StringLUT.Export_Image, imageFullFileName);
        }

        writer.WriteEndElement();
    }

    /// <summary>
    ///     Creates the self used keys key-value-caption entries.
    /// </summary>
    /// <param name="keyName">Name of the key.</param>
    /// <param name="name">The key name.</param>
    /// <param name="identifier">The key identifier.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateSelfUsedKeysKeyValueCaptionEntries(string keyName, string name, string identifier,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();

        writer!.WriteStartElement(keyName);
        writer.WriteElementString(StringLUT.Export_Key, name);
        writer.WriteElementString(StringLUT.Export_Identifier, identifier);
        writer.WriteEndElement();
    }

    /// <summary>
    ///     Creates the used keys key-value-caption entries.
    /// </summary>
    /// <param name="keyName">Name of the key.</param>
    /// <param name="keyIdentifier">The key identifier.</param>
    /// <param name="usedIn">The key used in parameter.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateUsedKeysKeyValueCaptionEntries(string keyName, string keyIdentifier, string usedIn,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();

        writer!.WriteStartElement(StringLUT.Export_ProjectKey);
        writer.WriteElementString(StringLUT.Export_Key, keyName);
        writer.WriteElementString(StringLUT.Export_Identifier, keyIdentifier);
        writer.WriteElementString(StringLUT.Export_UsedIn, usedIn);
        writer.WriteEndElement();
    }

    /// <summary>
    ///     Creates the hardware key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateHardwareKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_HardwareSpecificParameter, key, caption, value,
            cancellationToken);
    }

    /// <summary>
    ///     Creates the project keys key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateProjectKeysKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_ProjectKeyParameter, key, caption, value, cancellationToken);
    }

    /// <summary>
    ///     Creates the step property key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateStepPropertyKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_TestStepSpecificParameter, key, caption, value,
            cancellationToken);
    }

    /// <summary>
    ///     Creates the result row key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateResultRowKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_Row, key, caption, value, cancellationToken);
    }

    /// <summary>
    ///     Creates the result text key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateResultTextKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();
        // Every call opens its own Texts element, so each text entry sits in a separate wrapper
        // rather than all texts sharing one.
        writer!.WriteStartElement("Texts");
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_Text, key, caption, value, cancellationToken);
        writer.WriteEndElement();
    }

    /// <summary>
    ///     Creates a table.
    /// </summary>
    /// <param name="headers">The headers.</param>
    /// <param name="data">The data.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public void CreateTable(IList<string> headers, IReadOnlyList<string> data, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(headers, nameof(headers));
        ArgumentNullException.ThrowIfNull(data, nameof(data));

        writer!.WriteStartElement("Table");
        //Write headers
        var header = string.Join("\t", headers);
        CreateResultRowKeyValueCaptionEntries(StringLUT.Export_Row, StringLUT.Row, header, cancellationToken);
        //Write table data
        foreach (var rowData in data)
        {
            CreateResultRowKeyValueCaptionEntries(StringLUT.Export_Row, StringLUT.Row, rowData,
                cancellationToken);
        }

        writer.WriteEndElement();
    }

    /// <summary>
    ///     Creates the result image key-value-caption entries.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateResultImageKeyValueCaptionEntries(string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        // This is the only entry point that checks the writer explicitly. The others rely on the
        // null-forgiving operator and fail with a NullReferenceException if called outside
        // CreateXmlData.
        ArgumentNullException.ThrowIfNull(writer, nameof(writer));
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();

        // Every call opens its own Images element around a single image entry.
        writer.WriteStartElement(StringLUT.Export_Images);
        CreateGenericKeyValueCaptionEntry(StringLUT.Export_Image, key, caption, value, cancellationToken);
        writer.WriteEndElement();
    }

    /// <summary>
    ///     Starts the results.
    /// </summary>
    public void StartResults()
    {
        // This must be paired with EndResults. Otherwise the Results element stays open when the
        // writer is flushed.
        StartElement("Results");
    }

    /// <summary>
    ///     Starts the element.
    /// </summary>
    /// <param name="elem">The element name.</param>
    public void StartElement(string elem)
    {
        // The caller must balance this with WriteEndElement. Unbalanced calls shift every later
        // end tag to the wrong element.
        writer!.WriteStartElement(elem);
    }

    /// <summary>
    ///     Ends an element.
    /// </summary>
    public void WriteEndElement()
    {
        writer!.WriteEndElement();
    }

    /// <summary>
    ///     Ends the results.
    /// </summary>
    public void EndResults()
    {
        // This closes whichever element is currently open, so it ends Results only if every nested
        // StartElement was balanced by a WriteEndElement.
        writer!.WriteEndElement();
    }

    /// <summary>
    ///     Creates the key value pairs.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    public void CreateKeyValue(string key, string value, CancellationToken cancellationToken)
    {
        // The cancellation token is not checked here.
        writer!.WriteElementString(key, value);
    }

    /// <summary>
    ///     Creates the generic key-value-caption entry.
    /// </summary>
    /// <param name="startElemName">Name of the start element.</param>
    /// <param name="key">The key.</param>
    /// <param name="caption">The caption.</param>
    /// <param name="value">The value.</param>
    /// <param name="cancellationToken">
    ///     A token to monitor for cancellation requests..
    /// </param>
    private void CreateGenericKeyValueCaptionEntry(string startElemName, string key, string caption, string value,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(cancellationToken, nameof(cancellationToken));
        cancellationToken.ThrowIfCancellationRequested();

        // Each entry always has Key, Caption and Value children in this order. An empty string
        // still produces an element.
        writer!.WriteStartElement(startElemName);
        writer.WriteElementString(StringLUT.Export_Key, key);
        writer.WriteElementString(StringLUT.Export_Caption, caption);
        writer.WriteElementString(StringLUT.Export_Value, value);
        writer.WriteEndElement();
    }
}
