using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

namespace Pelterix.EmbeddedTestBench.Core.Model
{
	/// <summary>
	/// List of <see cref="HardwareSelection"/>s of the open/close hardware connection steps.
	/// </summary>
	// Like ObservableArgumentList, it does not inherit from ObservableCollection, as deserialization does not work then.
	[DebuggerDisplay("Count = {Count}")]
	[CollectionDataContract(IsReference = true)]
	public sealed class ObservableHardwareList : ICollection<HardwareSelection>, INotifyCollectionChanged, INotifyPropertyChanged, ICanBeDirty
	{
		private readonly List<HardwareSelection> internalList = new List<HardwareSelection>();

		private bool isDirty;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		public int Count => internalList.Count;

		/// <summary>
		/// The selection at the given position.
		/// </summary>
		public HardwareSelection this[int index] => internalList[index];

		bool ICollection<HardwareSelection>.IsReadOnly => false;

		/// <summary>
		/// Dirty when the list changed or one of its selections did.
		/// </summary>
		public bool IsDirty
		{
			get => isDirty || internalList.Exists(selection => selection.IsDirty);
			private set
			{
				if (value != isDirty)
				{
					isDirty = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDirty)));
				}
			}
		}

		public void SetDirty() => IsDirty = true;

		public void RemoveDirtyState()
		{
			internalList.ForEach(selection => selection.RemoveDirtyState());
			IsDirty = false;
		}

		public void Add(HardwareSelection item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			internalList.Add(item);
			SetDirty();
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, internalList.Count - 1));
		}

		/// <summary>
		/// Returns false, without change, for null or an item not in the list.
		/// </summary>
		public bool Remove(HardwareSelection item)
		{
			int index = item == null ? -1 : internalList.IndexOf(item);
			if (index < 0)
			{
				return false;
			}

			internalList.RemoveAt(index);
			SetDirty();
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			return true;
		}

		public void Clear()
		{
			internalList.Clear();
			SetDirty();
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public bool Contains(HardwareSelection item) => internalList.Contains(item);

		public void CopyTo(HardwareSelection[] array, int arrayIndex) => internalList.CopyTo(array, arrayIndex);

		public IEnumerator<HardwareSelection> GetEnumerator() => internalList.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
