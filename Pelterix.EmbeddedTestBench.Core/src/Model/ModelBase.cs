using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

#nullable enable

namespace Pelterix.EmbeddedTestBench.Core.Model
{
	/// <summary>
	/// Every new instance gets a fresh ID and starts dirty. Derived classes get change events and
	/// dirty tracking through SetProperty.
	/// </summary>
	[DataContract(IsReference = true)]
	public abstract class ModelBase : IModelBase
	{
		/// <inheritdoc cref="INotifyPropertyChanged"/>
		public event PropertyChangedEventHandler? PropertyChanged;
		/// <inheritdoc cref="INotifyPropertyChanging"/>
		public event PropertyChangingEventHandler? PropertyChanging;

		/// <inheritdoc cref="IUniqueIdentifier"/>
		[DataMember]
		public Guid ID { get; private set; }

		/// <inheritdoc cref="ICanBeDirty"/>
		public virtual bool IsDirty
		{
			get => isDirty;
		}

		private bool isDirty = false;

		/// <inheritdoc/>
		public virtual ExtensionDataObject ExtensionData
		{
			get => extensionDataObject;
			set => extensionDataObject = value;
		}
		private ExtensionDataObject extensionDataObject = null!;

		protected ModelBase()
		{
			// ID is assigned only here. Deserialization does not run constructors, so a restored
			// object keeps its stored ID and starts not dirty.
			ID = Guid.NewGuid();
			isDirty = true;
		}

		protected void SetProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null!)
		{
			// Equal values return early, with no events and no change to the dirty flag.
			if (EqualityComparer<T>.Default.Equals(property, value))
			{
				return;
			}

			// PropertyChanging fires while the old value is still in place. PropertyChanged fires
			// after the new value and the dirty flag are set.
			InvokePropertyChanging(propertyName);
			property = value;
			// No IsDirty notification is raised here, unlike in SetDirty.
			isDirty = true;

			InvokePropertyChanged(propertyName);
		}

		/// <summary>
		/// Null counts as false.
		/// </summary>
		protected static string GetAppropriateTextOfBool(bool? value) => value ?? false
			? StringLUT.TestStep_Export_TextOfBool_True
			: StringLUT.TestStep_Export_TextOfBool_False;

		protected static string GetAppropriateTextOfBoolUnkown(string value)
			=> string.IsNullOrWhiteSpace(value) ? StringLUT.TestStep_Export_TextOfBool_Unkown : StringToBool(value);

		protected static string GetAppropriateTextOfBoolDontCare(string value)
			=> string.IsNullOrWhiteSpace(value) ? StringLUT.TestStep_Export_TextOfBool_DontCare : StringToBool(value);

		/// <summary>
		/// bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace, and
		/// throws FormatException otherwise.
		/// </summary>
		private static string StringToBool(string value) => bool.Parse(value)
			? StringLUT.TestStep_Export_TextOfBool_True
			: StringLUT.TestStep_Export_TextOfBool_False;

		protected virtual void RemoveDirtyStateFromChildElements()
		{
			// Intentionally left empty.
		}

		protected void InvokePropertyChanging(string propertyName) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
		protected void InvokePropertyChanged([CallerMemberName] string propertyName = null!) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public void RemoveDirtyState()
		{
			isDirty = false;

			// The own flag is cleared before the children, and the IsDirty notification comes
			// after them.
			RemoveDirtyStateFromChildElements();

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDirty)));
		}

		// Interface: IModelBase

		public void SetDirty()
		{
			isDirty = true;

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDirty)));
		}
	}
}
