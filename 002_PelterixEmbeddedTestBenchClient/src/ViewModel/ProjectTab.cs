using System;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel;

/// <summary>
/// One open tab of the main window: the project element and the page that edits it.
/// </summary>
public sealed class ProjectTab
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectTab"/> class.
    /// </summary>
    public ProjectTab(object item, UserControl content)
    {
        Item = item ?? throw new ArgumentNullException(nameof(item));
        Content = content ?? throw new ArgumentNullException(nameof(content));
    }

    /// <summary>
    /// The test specification, test case, test step or hardware shown; the tab header shows its
    /// display name.
    /// </summary>
    public object Item { get; }

    /// <summary>
    /// The page made by the tab page factory.
    /// </summary>
    public UserControl Content { get; }
}
