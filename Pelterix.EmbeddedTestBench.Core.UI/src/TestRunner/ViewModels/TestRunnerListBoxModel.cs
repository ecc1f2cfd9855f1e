using System.Collections.ObjectModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.UI.TestRunner.ViewModels;

/// <summary>
/// The items of a list box of executable test elements, with the one the user selected.
/// </summary>
internal sealed class TestRunnerListBoxModel<TTestExecutable>
    where TTestExecutable : class, ITestExecutableWithDisplayName
{
    public ObservableCollection<TestRunnerListBoxSubItemModel<TTestExecutable>> Items { get; } = new();

    public TestRunnerListBoxSubItemModel<TTestExecutable>? SelectedItem { get; set; }
}

/// <summary>
/// One executable test element in a list box.
/// </summary>
internal sealed class TestRunnerListBoxSubItemModel<TTestExecutable>
    where TTestExecutable : class, ITestExecutableWithDisplayName
{
    public TTestExecutable Item { get; }

    public string DisplayName => Item.DisplayName;

    public TestRunnerListBoxSubItemModel(TTestExecutable item)
    {
        Item = item ?? throw new ArgumentNullException(nameof(item));
    }
}
