/*
 * Base for user controls that show a PythonDetailResult as it changes. The constructor subscribes
 * to the result's LineAdded, HeaderReceived and Reset events. Subclasses must handle new lines and
 * resets, and may optionally handle headers.
 */
using System;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews
{
    public abstract class PythonDetailsViewBase : UserControl
    {
        private protected PythonDetailResult result;

        protected PythonDetailsViewBase(PythonDetailResult result)
        {
            // A null result throws before any handler is attached.
            this.result = result ?? throw new ArgumentNullException(nameof(result));
            result.LineAdded += this.OnLineAdded;
            result.HeaderReceived += this.OnHeaderReceived;
            result.Reset += this.OnReset;
        }

        protected abstract void OnLineAdded(object? sender, LineAddedEventArgs e);

        protected virtual void OnHeaderReceived(object? sender, HeaderReceivedEventArgs e)
        {
        }

        protected abstract void OnReset(object? sender, EventArgs e);
    }
}
