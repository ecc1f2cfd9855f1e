using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

/// <summary>
/// A collection that reports its changes; the owner changes it through its own methods.
/// </summary>
public interface INotificationReadOnlyCollection<T> : ICollection<T>, INotifyCollectionChanged
{
    T this[int index] { get; }

    int IndexOf(T item);

    void MoveItem(int oldIndex, int newIndex);

    void ForEach(Action<T> action);
}
