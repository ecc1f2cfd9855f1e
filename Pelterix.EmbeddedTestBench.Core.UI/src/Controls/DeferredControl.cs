using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls;

/// <summary>
/// Stands in for the editor of a property whose value is only known when the test runs.
/// </summary>
public sealed class DeferredControl : UserControl
{
    public DeferredControl()
    {
        Content = new TextBlock { Text = EditorText.DeferredValue, FontStyle = System.Windows.FontStyles.Italic };
    }
}
