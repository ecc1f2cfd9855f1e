namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

/// <summary>
/// Defines dirty state tracking methods and properties.
/// </summary>
public interface ICanBeDirty
{
    /// <summary>
    /// Gets the current dirty state of the object.
    /// </summary>
    bool IsDirty { get; }

    /// <summary>
    /// Removes the dirty state from the object.
    /// </summary>
    void RemoveDirtyState();

    /// <summary>
    /// Sets the dirty state of the object.
    /// </summary>
    void SetDirty();
}
