using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model
{
	/// <summary>
	/// Class for list of SingleArgumentWrappers. This class is PropertyGridFriendly.
	/// </summary>

	// Inherits from IList<T> in order to have one interface for collections. Also offers custom methods that match the interface of ObservableList<T>.
	// Do not use implicit inheritance of Observable collection as deserialization does not work then any more.
	[DebuggerDisplay("Count = {Count}")]
	[CollectionDataContract(IsReference = true)]
	public sealed class ObservableArgumentList : IList<SingleArgumentWrapper>, INotifyCollectionChanged, INotifyPropertyChanged, ICanBeDirty
	{
		#region Fields

		/// <summary>
		/// All changes go through this list so that numbering, dirty state and events stay in step.
		/// </summary>
		private readonly List<SingleArgumentWrapper> internalList;

		#endregion // Fields

		#region Ctor

		/// <summary>
		/// Constructor. Creates a new instance.
		/// </summary>
		public ObservableArgumentList()
		{
			internalList = new List<SingleArgumentWrapper>();
		}


		/// <summary>
		/// Constructor. Creates a new instance.
		/// </summary>
		/// <param name="collection">Collection used to initialize the new instance.</param>
		public ObservableArgumentList(IEnumerable<SingleArgumentWrapper> collection)
		{
			// A null source throws. An empty source gives an empty list.
			if (collection == null)
			{
				throw new ArgumentNullException(nameof(collection));
			}

			// Null entries are dropped, so Count may be smaller than the source.
			internalList = new List<SingleArgumentWrapper>(from wrapper in collection
																where wrapper != null
																select wrapper);

			// Adapt events of all individual SingleArgumentWrappers
			this.ForEach(wrapper => { wrapper.PropertyChanged += OnPropertyChanged; });
		}

		#endregion // Ctor


		#region Properties

		/// <summary>
		/// Indexer.
		/// </summary>
		/// <param name="index">Index for accessing indexer.</param>
		public SingleArgumentWrapper this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexLessThanZero);
				}
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexGreaterThanCount);
				}
				return internalList[index];
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexLessThanZero);
				}
				if (index >= Count)
				{
					throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexGreaterThanCount);
				}
				SingleArgumentWrapper oldItem = internalList[index];
				oldItem.PropertyChanged -= OnPropertyChanged;
				value.Index = index + 1;
				value.PropertyChanged += OnPropertyChanged;
				internalList[index] = value;
				SetDirty();
				RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
			}
		}


		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get { return internalList.Count; }
		}

		private bool isDirty;

		public bool IsDirty
		{
			get => isDirty;
			// PropertyChanged for IsDirty is raised only when the value actually changes, so
			// repeated SetDirty calls stay silent.
			private set
			{
				if (value != isDirty)
				{
					isDirty = value;
					InvokePropertyChanged(nameof(IsDirty));
				}
			}
		}


		/// <summary>
		/// Gets a value indicating whether the collection is readonly.
		/// </summary>
		bool ICollection<SingleArgumentWrapper>.IsReadOnly
		{
			get { return false; }
		}

		#endregion // Properties

		#region Events

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Interface INotifyCollectionChanged

		/// <summary>
		/// Invokes the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName"></param>
		private void InvokePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Writes the 1-based position (list index + 1) into each item from startIndex through
		/// endIndex inclusive. If startIndex is greater than endIndex, nothing changes.
		/// </summary>
		private void Renumber(int startIndex, int endIndex)
		{
			for (int i = startIndex; i <= endIndex; i++)
			{
				internalList[i].Index = i + 1;
			}
		}


		/// <summary>
		/// Determines whether the IList contains a specific value.
		/// </summary>
		/// <param name="item">The item to retrieve if it is in the list.</param>
		/// <returns>True if the item exists in the list, else false.</returns>
		bool ICollection<SingleArgumentWrapper>.Contains(SingleArgumentWrapper item)
		{
			return internalList.Contains(item);
		}


		void ICollection<SingleArgumentWrapper>.CopyTo(SingleArgumentWrapper[] array, int arrayIndex)
		{
			internalList.CopyTo(array, arrayIndex);
		}


		private void RaiseCollectionChangedDueToClear()
		{
			NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
			RaiseCollectionChanged(notifyCollectionChangedEventArgs);
		}


		/// <summary>
		/// This event form carries no position, so listeners get index -1.
		/// </summary>
		private void RaiseCollectionChangedDueToAdd(SingleArgumentWrapper addedItem)
		{
			NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItem);
			RaiseCollectionChanged(notifyCollectionChangedEventArgs);
		}


		private void RaiseCollectionChangedDueToMove(SingleArgumentWrapper changedItem, int oldIndex, int newIndex)
		{
			// The constructor takes the new index before the old one, hence the argument order.
			NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, changedItem, newIndex, oldIndex);
			RaiseCollectionChanged(notifyCollectionChangedEventArgs);
		}


		private void RaiseCollectionChangedDueToRemove(SingleArgumentWrapper removedItem, int indexOfRemovedItem)
		{
			NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, indexOfRemovedItem);
			RaiseCollectionChanged(notifyCollectionChangedEventArgs);
		}


		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			CollectionChanged?.Invoke(this, notifyCollectionChangedEventArgs);
		}

		#endregion // Interface INotifyCollectionChanged

		#region Callback methods

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a wrapper becoming dirty is passed on. A wrapper turning clean never clears the
			// list's own flag; only RemoveDirtyState does.
			if (sender is SingleArgumentWrapper wrapper && string.Equals(nameof(wrapper.IsDirty), e.PropertyName, StringComparison.Ordinal) && wrapper.IsDirty)
			{
				SetDirty();
			}
		}

		#endregion // Callback methods

		#region Methods

		/// <summary>
		/// Clears every wrapper and then the list itself. Wrappers turning clean do not set the
		/// list dirty again.
		/// </summary>
		public void RemoveDirtyState()
		{
			ForEach(wrapper => { wrapper.RemoveDirtyState(); });
			IsDirty = false;
		}

		public void SetDirty()
		{
			IsDirty = true;
		}

		/// <summary>
		/// Adds the specified SingleArgumentWrapper to the ObservableArgumentList. In current Implementation always add to the bottom of the list.
		/// </summary>
		/// <param name="item">Item to be added to the list.</param>
		public void Add(SingleArgumentWrapper item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			// Count + 1 is the 1-based position of the new last item. Example: with three items,
			// the new one gets Index 4.
			item.Index = Count + 1;
			item.AssertGuid();
			item.PropertyChanged += OnPropertyChanged;

			internalList.Add(item);
			SetDirty();
			RaiseCollectionChangedDueToAdd(item);
		}


		/// <summary>
		/// Method for moving an item from a collection in order to do a custom sorting (e.g. using drag and drop)
		/// </summary>
		/// <param name="oldIndex">The item index value before moving it</param>
		/// <param name="newIndex">The item index value after the item was moved</param>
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
			if (oldIndex >= internalList.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, ExceptionMessages.IndexGreaterThanCount);
			}
			// newIndex must be below Count, not Count. After the RemoveAt below, the list holds
			// Count-1 items, so Count-1 is already the last slot.
			if (newIndex >= internalList.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, ExceptionMessages.IndexGreaterThanCount);
			}

			SingleArgumentWrapper wrapper = internalList[oldIndex];
			internalList.RemoveAt(oldIndex);
			internalList.Insert(newIndex, wrapper);

			// Index is 1-based and the range is inclusive. Only the span between the two positions
			// shifts. Example: moving from 4 to 1 shifts the items now at 1..4, which get Index
			// 2..5, and positions 0 and 5+ keep their numbers.
			Renumber(Math.Min(oldIndex, newIndex), Math.Max(oldIndex, newIndex));
			SetDirty();

			RaiseCollectionChangedDueToMove(wrapper, oldIndex, newIndex);
		}

		/// <summary>
		/// Method for performing an action on all entries within this collection.
		/// </summary>
		/// <param name="action"> An Action delegate which is invoked on every entry within the collection.</param>
		public void ForEach(Action<SingleArgumentWrapper> action)
		{
			if (action == null)
			{
				throw new ArgumentNullException(nameof(action));
			}

			internalList.ForEach(action);
		}

		/// <summary>
		/// Clears all items from the collection.
		/// </summary>
		public void Clear()
		{
			// Handlers are detached before clearing, so wrappers that are no longer in the list
			// cannot mark it dirty.
			ForEach(wrapper => { wrapper.PropertyChanged -= OnPropertyChanged; });
			internalList.Clear();
			SetDirty();
			// Reset carries no items, so listeners must re-read the whole list.
			RaiseCollectionChangedDueToClear();
		}


		/// <summary>
		/// Determines the index of a specific item in the IList.
		/// </summary>
		/// <param name="item">The item to locate in the list.</param>
		/// <returns>The index of the item if found in the list, else -1.</returns>
		public int IndexOf(SingleArgumentWrapper item)
		{
			return internalList.IndexOf(item);
		}


		/// <summary>
		/// Inserts an item to the IList at the specified index.
		/// </summary>
		/// <param name="index">The index to insert the item.</param>
		/// <param name="item">The item to insert in the list.</param>
		public void Insert(int index, SingleArgumentWrapper item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexLessThanZero);
			}
			// index may equal Count, which appends at the end.
			if (index > Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexGreaterThanCount);
			}

			internalList.Insert(index, item);
			// Renumbers from the insertion point to the end, because every later item moved down
			// by one.
			Renumber(index, Count - 1);
			item.PropertyChanged += OnPropertyChanged;

			SetDirty();
			RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}


		/// <summary>
		/// Removes the specified item from List. If the item is not contained within list the list remains unchanged.
		/// </summary>
		/// <param name="item">Item which should be removed.</param>
		/// <returns>True if the item was successfully removed from the list, otherwise false. This method also returns false if <paramref name="item"/> is null.</returns>
		public bool Remove(SingleArgumentWrapper item)
		{
			// A null item returns false without throwing, unlike Add and Insert.
			if (item == null)
			{
				return false;
			}

			// The position must be taken before removal so the Remove event and renumbering can
			// use it. Removing the last item gives a start past the new end, so Renumber does
			// nothing.
			int indexOfRemovedItem = internalList.IndexOf(item);
			bool removed = internalList.Remove(item);
			if (removed)
			{
				item.PropertyChanged -= OnPropertyChanged;

				// Items after the removed one moved up by one, so their Index drops by one.
				// Example: removing position 2 from five items renumbers positions 2..3 to Index
				// 3..4.
				Renumber(indexOfRemovedItem, Count - 1);
				SetDirty();
				RaiseCollectionChangedDueToRemove(item, indexOfRemovedItem);
			}

			return removed;
		}


		/// <summary>
		/// Removes the IList item at the specified index.
		/// </summary>
		/// <param name="index">The index to remove the item.</param>
		public void RemoveAt(int index)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexLessThanZero);
			}
			if (index >= Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index), index, ExceptionMessages.IndexGreaterThanCount);
			}

			SingleArgumentWrapper itemToRemove = internalList[index];
			// Detached before removal, so later changes in the removed wrapper no longer reach
			// this list.
			itemToRemove.PropertyChanged -= OnPropertyChanged;

			internalList.RemoveAt(index);
			Renumber(index, Count - 1);

			SetDirty();
			RaiseCollectionChangedDueToRemove(itemToRemove, index);
		}

		#endregion // Methods

		#region Interface IEnumerable

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>A IEnumerator that can be used to iterate through the collection.</returns>
		public IEnumerator<SingleArgumentWrapper> GetEnumerator()
		{
			return internalList.GetEnumerator();
		}


		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>A IEnumerator that can be used to iterate through the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion // Interface IEnumerable
	}
}
