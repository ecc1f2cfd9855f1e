using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using System.Collections.ObjectModel;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel;

/// <summary>
/// Chooses keys of the project for a test case or test step: the project's keys on one side, the
/// element's selected keys on the other.
/// </summary>
public sealed class SelectKeyViewModel : ModelBase
{
    /// <summary>
    /// Counts the changes of the selected keys, so bindings that show "already added" are read again.
    /// </summary>
    private int changeCount;

    /// <summary>
    /// Initializes a new instance of the <see cref="SelectKeyViewModel"/> class.
    /// </summary>
    public SelectKeyViewModel(ObservableCollection<IKey> selectedKeys, ITestProject project)
    {
        SelectedKeys = selectedKeys;
        Project = project;
    }

    /// <summary>
    /// The project whose keys can be chosen.
    /// </summary>
    public ITestProject Project { get; }

    /// <summary>
    /// All keys of the project.
    /// </summary>
    public ObservableCollection<IKey> Keys => Project.Keys;

    /// <summary>
    /// The keys of the edited element.
    /// </summary>
    public ObservableCollection<IKey> SelectedKeys { get; }

    /// <summary>
    /// Changes whenever a key is added or removed.
    /// </summary>
    public int ChangeCount
    {
        get => changeCount;
        private set => SetProperty(ref changeCount, value);
    }

    /// <summary>
    /// Whether the key is already one of the selected keys.
    /// </summary>
    public bool KeyAlreadyAdded(IKey key) => SelectedKeys.Contains(key);

    /// <summary>
    /// Adds the key unless it is already selected.
    /// </summary>
    internal void AddKey(IKey? key)
    {
        if (key is null || KeyAlreadyAdded(key))
        {
            return;
        }

        SelectedKeys.Add(key);
        Project.SetDirty();
        ChangeCount++;
    }

    /// <summary>
    /// Removes the key from the selected keys.
    /// </summary>
    internal void RemoveKey(IKey? key)
    {
        if (key is not null && SelectedKeys.Remove(key))
        {
            Project.SetDirty();
            ChangeCount++;
        }
    }
}
