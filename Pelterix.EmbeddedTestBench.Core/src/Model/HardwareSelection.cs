using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using System.ComponentModel;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Resources;

#nullable enable

namespace Pelterix.EmbeddedTestBench.Core.Model
{
	/// <summary>
	/// IsReference keeps object identity when serialized, so shared hardware is written once. The
	/// dirty flag is not a data member.
	/// </summary>
	[DataContract(IsReference = true)]
	public sealed class HardwareSelection : INotifyPropertyChanged, ICanBeDirty, IXmlExportable
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		private bool selected;

		[DataMember]
		private readonly IHardware hardware;

		/// <summary>
		/// Indicates a change made directly on this object by the user.
		/// </summary>
		private bool isDirty = false;

		/// <summary>
		/// Inficates whether this hardware is supposed to be used.
		/// </summary>
		[DataMember]
		public bool Selected
		{
			get => selected;
			set
			{
				// There is no equality check, so assigning the current value still marks the
				// selection dirty and raises Selected.
				selected = value;
				SetDirty();
				InvokePropertyChanged(nameof(Selected));
			}
		}

		public IHardware Hardware => hardware;

		public bool IsDirty
		{
			get => isDirty;
			private set
			{
				// Raises only on a real transition, so repeated SetDirty calls notify once.
				if (value != isDirty)
				{
					isDirty = value;
					InvokePropertyChanged(nameof(IsDirty));
				}
			}
		}

		/// <summary>
		/// Creates a new HardwareSelection object.
		/// </summary>
		/// <param name="selected">Inficates whether this hardware is supposed to be used.</param>
		/// <param name="hardware">The hardware whomst selecting state to save.</param>
		public HardwareSelection(bool selected, IHardware hardware)
		{
			// The field is set directly, so a new selection starts clean and raises no events.
			this.selected = selected;
			this.hardware = hardware ?? throw new ArgumentNullException(nameof(hardware));
		}

		private void InvokePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public void SetDirty() => IsDirty = true;

		public void RemoveDirtyState() => IsDirty = false;

		public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(decider);
			ArgumentNullException.ThrowIfNull(exporter);
			cancellationToken.ThrowIfCancellationRequested();

			// The selection state is written before the hardware's own entries. Parameters are
			// passed through unchanged.
			exporter.CreateStepPropertyKeyValueCaptionEntries("Selected", StringLUT.ExportCaption_Selection, selected.ToString(), cancellationToken);
			hardware.WriteToXml(decider, parameters, exporter, cancellationToken);
		}
	}
}
