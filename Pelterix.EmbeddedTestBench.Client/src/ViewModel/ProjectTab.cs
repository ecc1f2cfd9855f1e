using System;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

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
    /// Whether the item has an IsEnabled flag (test specifications, test cases and test steps; hardware has none).
    /// </summary>
    public bool ItemCanBeEnabled => Item is ITestSpecification or ITestCase or ITestStep;

    /// <summary>
    /// The page made by the tab page factory.
    /// </summary>
    public UserControl Content { get; }
}
