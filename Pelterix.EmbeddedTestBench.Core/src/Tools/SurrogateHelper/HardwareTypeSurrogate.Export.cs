using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

/// <summary>
/// The members of <see cref="HardwareTypeSurrogate"/> that come from <see cref="IXmlExportable"/>
/// and <see cref="IExtensibleDataObject"/>.
/// </summary>
public sealed partial class HardwareTypeSurrogate
{
    /// <inheritdoc />
    public ExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// The surrogate stands only for the ID of the hardware type, so it writes that.
    /// </summary>
    public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        exporter.CreateKeyValue(nameof(ID), ID.ToString(), cancellationToken);
    }
}
