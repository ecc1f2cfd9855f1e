using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls;

/// <summary>
/// The key list of the key window: the project's keys shown through a filterable view.
/// </summary>
public sealed class KeyListControlViewModel : ModelBase
{
    /// <summary>
    /// The current test project.
    /// </summary>
    private readonly ITestProject testProject;

    /// <summary>
    /// The key selected in the list.
    /// </summary>
    private IKey? selectedKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyListControlViewModel"/> class.
    /// </summary>
    public KeyListControlViewModel(ITestProject project)
    {
        testProject = project;
        KeyDataGridCollectionViewSource = new CollectionViewSource { Source = project.Keys };
    }

    /// <summary>
    /// The keys of the project.
    /// </summary>
    public ObservableCollection<IKey> Keys => testProject.Keys;

    /// <summary>
    /// The view source the key grid shows; the filters hook into its Filter event.
    /// </summary>
    public CollectionViewSource KeyDataGridCollectionViewSource { get; }

    /// <summary>
    /// The key selected in the list.
    /// </summary>
    public IKey? SelectedKey
    {
        get => selectedKey;
        set => SetProperty(ref selectedKey, value);
    }

    /// <summary>
    /// Adds a new empty key and selects it.
    /// </summary>
    internal void AddNewKey()
    {
        var key = new Key();
        Keys.Add(key);
        SelectedKey = key;
        testProject.SetDirty();
    }

    /// <summary>
    /// Removes the key from the project and from every test case and test step that uses it.
    /// </summary>
    internal void DeleteKey(IKey key)
    {
        Keys.Remove(key);
        foreach (var testCase in testProject.TestSpecifications.SelectMany(x => x.TestCases))
        {
            testCase.SelectedKeys.Remove(key);
            foreach (var testStep in testCase.TestSteps)
            {
                testStep.SelectedKeys.Remove(key);
            }
        }

        testProject.SetDirty();
    }

    /// <summary>
    /// The identifiers that more than one key uses (empty identifiers are not counted).
    /// </summary>
    internal IList<string> GetListOfDuplicatedKeyIdentifiers() => Keys
        .Where(key => !string.IsNullOrWhiteSpace(key.Identifier))
        .GroupBy(key => key.Identifier)
        .Where(group => group.Count() > 1)
        .Select(group => group.Key)
        .ToList();
}
