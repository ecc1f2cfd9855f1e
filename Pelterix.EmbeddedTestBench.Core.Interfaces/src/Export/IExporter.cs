/*
 * Writer that turns an IXmlExportable object graph into output in a chosen format. Export is the
 * entry point: it receives the plugin manager, the object to export, the decider that filters
 * elements, a list of string parameters and a cancellation token. The exportable's WriteToXml is
 * given the exporter, so it can call back into the element, result-section and entry methods to
 * emit its content. The Create…CaptionEntries methods differ only by the section they write, such
 * as keys, hardware, project keys, step properties, result rows, texts and images.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface IExporter
{
    Task Export(ILoadedPluginsManager pluginsManager, IXmlExportable exportableObject,
        ExportFormat exportFormat,  IExportElementDecider exportElementDecider, ICollection<KeyValuePair<string, string>> parameters,
        CancellationToken cancellationToken);

    void CreateKeyImageCaptionEntries(string name, string value, string caption, Image image, CancellationToken cancellationToken);
    void CreateSelfUsedKeysKeyValueCaptionEntries(string keyName, string name, string identifier, CancellationToken cancellationToken);
    void CreateUsedKeysKeyValueCaptionEntries(string keyName, string keyIdentifier, string usedIn, CancellationToken cancellationToken);
    /// <summary>
    /// Only the value may be null here, so an entry can be written with a key and caption but no
    /// value.
    /// </summary>
    void CreateHardwareKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    void CreateProjectKeysKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    void CreateStepPropertyKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    void CreateResultRowKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    void CreateResultTextKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    void CreateResultImageKeyValueCaptionEntries(string key, string caption, string? value, CancellationToken cancellationToken);
    /// <summary>
    /// The data is a flat read-only list of cell texts rather than a list of rows, and it is passed
    /// separately from the headers.
    /// </summary>
    void CreateTable(IList<string> headers, IReadOnlyList<string> data, CancellationToken cancellationToken);

    void StartResults();
    void EndResults();
    void WriteEndElement();
    void StartElement(string elem);
    void CreateKeyValue(string key, string? value, CancellationToken cancellationToken);
}
