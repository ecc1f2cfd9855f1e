using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools
{
    /// <summary>
    /// A notification collection.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the items to hold.
    /// </typeparam>
    [CollectionDataContract(IsReference = true)]
    [DebuggerDisplay("Count = {Count}")]
    internal sealed class NotificationCollection<T> : INotificationReadOnlyCollection<T>
    {
        /// <summary>
        /// Every change to this list goes through a method below that raises CollectionChanged
        /// after the list has changed, so handlers see the new contents. ForEach raises nothing.
        /// </summary>
        private readonly List<T> internalList;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationCollection{T}"/> class.
        /// </summary>
        public NotificationCollection() => this.internalList = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationCollection{T}"/> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="enumerable"/> is null.
        /// </exception>
        public NotificationCollection(IEnumerable<T> enumerable)
        {
            if (enumerable is null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }

            this.internalList = new List<T>(enumerable);
        }

        /// <inheritdoc/>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <inheritdoc/>
        public T this[int index]
        {
            get
            {
                // The class's own messages are used for out-of-range indexes instead of the list's
                // exception.
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexLessThanZero);
                }

                if (index >= this.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexGreaterThanCount);
                }

                return this.internalList[index];
            }
        }

        /// <inheritdoc/>
        public int Count => this.internalList.Count;

        /// <inheritdoc/>
        bool ICollection<T>.IsReadOnly => false;

        private void RaiseCollectionChangedDueToClear()
        {
            // Reset carries no items and is raised even when the list was already empty.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            this.RaiseCollectionChanged(eventArgs);
        }

        private void RaiseCollectionChangedDueToAdd(T addedItem)
        {
            // These args carry no index, so handlers see -1 as the new starting index.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItem);
            this.RaiseCollectionChanged(eventArgs);
        }

        private void RaiseCollectionChangedDueToMove(T changedItem, int oldIndex, int newIndex)
        {
            // This constructor takes the new index before the old one.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, changedItem, newIndex, oldIndex);
            this.RaiseCollectionChanged(eventArgs);
        }

        private void RaiseCollectionChangedDueToRemove(T removedItem, int indexOfRemovedItem)
        {
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, indexOfRemovedItem);
            this.RaiseCollectionChanged(eventArgs);
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
            => this.CollectionChanged?.Invoke(this, notifyCollectionChangedEventArgs);

        /// <inheritdoc/>
        public void Add(T item)
        {
            this.internalList.Add(item);
            this.RaiseCollectionChangedDueToAdd(item);
        }

        /// <inheritdoc/>
        public void MoveItem(int oldIndex, int newIndex)
        {
            if (oldIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, ExceptionMessages.IndexLessThanZero);
            }

            if (newIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, ExceptionMessages.IndexLessThanZero);
            }

            if (oldIndex >= this.internalList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, ExceptionMessages.IndexGreaterThanCount);
            }

            // Both indexes are checked against the count before removal, so newIndex can be at
            // most Count - 1.
            if (newIndex >= this.internalList.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, ExceptionMessages.IndexGreaterThanCount);
            }

            var itemToMove = this.internalList[oldIndex];
            // Removing first shifts later items left, and newIndex then refers to the shortened
            // list. For example, [a,b,c] moved from 0 to 2 gives [b,c,a]. Equal indexes still
            // raise a Move.
            this.internalList.RemoveAt(oldIndex);
            this.internalList.Insert(newIndex, itemToMove);

            this.RaiseCollectionChangedDueToMove(itemToMove, oldIndex, newIndex);
        }

        /// <inheritdoc/>
        public void ForEach(System.Action<T> action)
        {
            if (action is null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // List.ForEach throws InvalidOperationException if the action adds or removes items in
            // this collection.
            this.internalList.ForEach(action);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            this.internalList.Clear();
            this.RaiseCollectionChangedDueToClear();
        }

        /// <inheritdoc/>
        public int IndexOf(T item) => this.internalList.IndexOf(item);

        /// <inheritdoc/>
        public bool Remove(T item)
        {
            // The index is taken before removal, because Remove shifts the items after it. Both
            // calls find the first match, so with duplicates the reported index is the one
            // removed.
            int index = this.internalList.IndexOf(item);
            bool result = this.internalList.Remove(item);
            if (result)
            {
                // Removing an item that is not present raises no event.
                this.RaiseCollectionChangedDueToRemove(item, index);
            }

            return result;
        }

        /// <inheritdoc/>
        public IEnumerator<T> GetEnumerator() => this.internalList.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();
        /// <summary>
        /// Contains and CopyTo are reachable only through ICollection&lt;T&gt;.
        /// </summary>
        bool ICollection<T>.Contains(T item) => this.internalList.Contains(item);
        void ICollection<T>.CopyTo(T[] array, int arrayIndex) => this.internalList.CopyTo(array, arrayIndex);
    }
}
