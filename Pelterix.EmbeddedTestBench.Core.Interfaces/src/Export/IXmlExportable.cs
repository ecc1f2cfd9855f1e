/*
 * Implemented by model objects that write themselves through the given exporter, using the
 * decider, the shared parameters and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface IXmlExportable
{
    void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken);
}
