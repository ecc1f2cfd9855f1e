/*
 * Event data that carries one added data line; a null line is rejected at construction.
 */
using System;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model;

public sealed class LineAddedEventArgs : EventArgs
{
    public LineAddedEventArgs(SinglePythonDataLine line)
    {
        Line = line ?? throw new ArgumentNullException(nameof(line));
    }

    public SinglePythonDataLine Line { get; }
}
