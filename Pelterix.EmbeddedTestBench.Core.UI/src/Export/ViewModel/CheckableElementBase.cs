/*
 * Keeps the tri-state tick of each node in a tree that is built bottom-up, because the constructor
 * receives finished children and makes itself their parent. A change pushes the value down to
 * every descendant, then each ancestor recomputes its own state from its direct children.
 */
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

/// <summary>
/// A node of the export selection tree. Ticking a node ticks its children; a parent shows a mixed
/// state when its children differ.
/// </summary>
internal abstract class CheckableElementBase : INotifyPropertyChanged
{
    /// <summary>
    /// Every node of a new tree starts ticked.
    /// </summary>
    private bool? isChecked = true;
    private CheckableElementBase? parent;

    public event PropertyChangedEventHandler? PropertyChanged;

    public IReadOnlyList<CheckableElementBase> Children { get; }

    public bool? IsChecked
    {
        get => isChecked;
        // A null set from outside becomes false, so only the upward recomputation in SetIsChecked
        // can produce the mixed state.
        set => SetIsChecked(value ?? false, updateChildren: true, updateParent: true);
    }

    protected CheckableElementBase(IEnumerable<CheckableElementBase> collection)
    {
        // The children are copied into a list, so a lazy sequence is enumerated once and the same
        // node objects stay linked to this parent.
        Children = new List<CheckableElementBase>(collection ?? throw new ArgumentNullException(nameof(collection))).AsReadOnly();

        foreach (var child in Children)
        {
            child.parent = this;
        }
    }

    /// <summary>
    /// This node and all nodes below it.
    /// </summary>
    public IEnumerable<CheckableElementBase> SelfAndDescendants() => Children.SelectMany(child => child.SelfAndDescendants()).Prepend(this);

    private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
    {
        isChecked = value;

        // A mixed (null) value is never pushed down, so the children keep their own ticks.
        if (updateChildren && value.HasValue)
        {
            foreach (var child in Children)
            {
                // Descendants don't update their parent on the way down, because that parent is
                // the node being set.
                child.SetIsChecked(value, updateChildren: true, updateParent: false);
            }
        }

        if (updateParent && parent is not null)
        {
            // For example, children with true and false give two distinct states, so the parent
            // becomes null, while children that are all true make it true.
            var states = parent.Children.Select(child => child.IsChecked).Distinct().ToList();
            parent.SetIsChecked(states.Count == 1 ? states[0] : null, updateChildren: false, updateParent: true);
        }

        // This node raises its event last, after its subtree and its ancestors have been updated.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
    }
}
