using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

#nullable enable

namespace Pelterix.EmbeddedTestBench.Core.Model
{
	/// <summary>
	/// One command line argument (description and text) with its 1-based position in an
	/// <see cref="ObservableArgumentList"/>.
	/// </summary>
	[DataContract(IsReference = true)]
	public sealed class SingleArgumentWrapper : INotifyPropertyChanged, ICanBeDirty
	{
		private string argumentDescription;
		private string argumentText;
		private int index;
		private bool isDirty;

		public event PropertyChangedEventHandler? PropertyChanged;

		/// <summary>
		/// Identifies the argument; set when it is added to a list.
		/// </summary>
		[DataMember]
		public Guid ID { get; private set; }

		[DataMember]
		public string ArgumentDescription
		{
			get => argumentDescription;
			set => SetProperty(ref argumentDescription, value, nameof(ArgumentDescription));
		}

		[DataMember]
		public string ArgumentText
		{
			get => argumentText;
			set => SetProperty(ref argumentText, value, nameof(ArgumentText));
		}

		/// <summary>
		/// 1-based position in the owning list; kept up to date by the list.
		/// </summary>
		[DataMember]
		public int Index
		{
			get => index;
			set => SetProperty(ref index, value, nameof(Index));
		}

		public bool IsDirty
		{
			get => isDirty;
			private set
			{
				if (value != isDirty)
				{
					isDirty = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDirty)));
				}
			}
		}

		public SingleArgumentWrapper(string argumentDescription, string argumentText, int index)
		{
			this.argumentDescription = argumentDescription ?? string.Empty;
			this.argumentText = argumentText ?? string.Empty;
			this.index = index;
			ID = Guid.NewGuid();
		}

		/// <summary>
		/// Gives the argument an ID if it has none yet (e.g. loaded from a file without one).
		/// </summary>
		public void AssertGuid()
		{
			if (ID == Guid.Empty)
			{
				ID = Guid.NewGuid();
			}
		}

		public void SetDirty() => IsDirty = true;

		public void RemoveDirtyState() => IsDirty = false;

		private void SetProperty<T>(ref T field, T value, string propertyName)
		{
			if (Equals(field, value))
			{
				return;
			}

			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			SetDirty();
		}
	}
}
