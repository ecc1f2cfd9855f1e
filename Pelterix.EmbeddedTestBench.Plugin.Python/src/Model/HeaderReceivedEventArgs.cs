/*
 * Carries the column headers of received data as event data; the constructor rejects null, so
 * handlers can read Headers without a null check.
 */
using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model;

public sealed class HeaderReceivedEventArgs : EventArgs
{
    public HeaderReceivedEventArgs(IReadOnlyList<ColumnHeader> headers)
    {
        Headers = headers ?? throw new ArgumentNullException(nameof(headers));
    }

    public IReadOnlyList<ColumnHeader> Headers { get; }
}
