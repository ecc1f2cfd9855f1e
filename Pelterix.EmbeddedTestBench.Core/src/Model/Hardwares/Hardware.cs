using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
// ReSharper disable SuggestBaseTypeForParameter

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares
{
    /// <summary>
    /// A hardware that can be used by a test.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class Hardware : ModelBase, IHardware
    {
        #region DisplayName

        /// <summary>
        /// The user given name of the hardware
        /// </summary>
        private string displayName;

        /// <summary>
        /// The user given name of the hardware
        /// </summary>
        [DataMember]
        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        #endregion

        #region Description

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        private string description;

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        [DataMember]
        public string Description { get => description; set => SetProperty(ref description, value); }
        #endregion

        #region Hardware Types

        /// <summary>
        /// The metadata and the type object are kept in step: setting either one updates or
        /// rebuilds the other.
        /// </summary>
        private IHardwareTypeMetadata hardwareTypeMetadata;

        private IHardwareType hardwareTypeObject;

        /// <summary>
        /// The metadata for the stored hardware type
        /// </summary>
        public IHardwareTypeMetadata HardwareTypeMetadata
        {
            get
            {
                return hardwareTypeMetadata;
            }
            set
            {
                // Null is accepted only to clear an existing type object. Null while no type
                // object exists throws.
                if ((value == null) && (HardwareTypeObject != null))
                {
                    hardwareTypeObject = null;
                }
                else
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException(nameof(value));
                    }

                    // Replacing the metadata always creates a fresh type object and drops the old
                    // one along with its state.
                    hardwareTypeObject = value.CreateHardwareType(this);
                }

                // Runs after the type object is rebuilt, so change listeners already see the new
                // object.
                SetProperty(ref hardwareTypeMetadata, value);
            }
        }

        /// <summary>
        /// The stored hardware type.
        /// </summary>
        [DataMember]
        public IHardwareType HardwareTypeObject
        {
            get { return hardwareTypeObject; }
            set
            {
                // Null is ignored silently, so the type object can never be cleared through this
                // setter.
                if (value is not null)
                {
                    // The metadata is replaced only when it cannot produce an equivalent type. The
                    // field is written directly, so no change notification is raised for
                    // HardwareTypeMetadata.
                    if (hardwareTypeMetadata is null || !hardwareTypeMetadata.CreatesEquivalentHardwareTypes(value))
                    {
                        hardwareTypeMetadata = new HardwareTypeMetadata(value.GetType());
                    }
                    SetProperty(ref hardwareTypeObject, value);
                }
            }
        }
        #endregion

        #region IsLocked

        private bool isLocked;

        /// <summary>
        /// True if the hardware is locked because it is currently being used by a test
        /// </summary>
        public bool IsLocked
        {
            get { return isLocked; }
            // Changed only through Lock and Unlock. This setter does not go through SetProperty,
            // so locking does not mark the hardware dirty.
            private set
            {
                if (value != isLocked)
                {
                    isLocked = value;
                    InvokePropertyChanged(nameof(IsLocked));
                }
            }
        }

        #endregion
        #region IsDirty

        /// <inheritdoc />
        public override bool IsDirty => HardwareTypeObject.IsDirty || base.IsDirty;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new hardware with default type.
        /// </summary>
        public Hardware()
        {
            displayName = string.Empty;
            description = string.Empty;
            // Goes through the setter so the default type object is created as well.
            HardwareTypeMetadata = ServiceLocator.Get<IHardwareTypeProvider>().DefaultHardwareTypeMetadata();
        }

        /// <summary>
        /// Creates a new hardware with the given display name and default type.
        /// </summary>
        /// <param name="displayName">The user given name of the hardware</param>
        public Hardware(string displayName)
        {
            this.displayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
            this.description = string.Empty;
            
            HardwareTypeMetadata = ServiceLocator.Get<IHardwareTypeProvider>().DefaultHardwareTypeMetadata();
        }

        /// <summary>
        /// Internal initialization constructor
        /// </summary>
        /// <param name="displayName">The user given name of the hardware</param>
        /// <param name="description">The description of the hardware</param>
        /// <param name="hardwareTypeMetadata">The metadata for the stored hardware type</param>
        /// <param name="hardwareType">The stored hardware type.</param>
        private Hardware(string displayName, string description, IHardwareTypeMetadata hardwareTypeMetadata, IHardwareType hardwareType)
        {
            this.displayName = displayName;

            this.description = description;
            
            // The metadata is shared with the source, but the type object is deep copied and bound
            // to the new hardware.
            this.hardwareTypeMetadata = hardwareTypeMetadata;

            // The new hardware is passed in so the copied type object belongs to it and not to the
            // source.
            this.hardwareTypeObject = hardwareType.CreateDeepCopy(this);
        }

        #endregion

        #region ModelBase Members

        protected override void RemoveDirtyStateFromChildElements()
        {
            hardwareTypeObject.RemoveDirtyState();
        }

        #endregion

        #region IDeepCopyable<Hardware> Members

        /// <inheritdoc />
        public IHardware CreateDeepCopy()
        {
            // Takes a new ID from ModelBase. Because equality uses ID, the copy is not equal to
            // its source.
            return new Hardware(displayName,description, hardwareTypeMetadata, hardwareTypeObject);
        }

        #endregion

        #region ILockable Members

        /// <inheritdoc />
        public void Lock()
        {
            // Locks the type object before marking this hardware as locked.
            hardwareTypeObject.Lock();
            IsLocked = true;
        }

        /// <inheritdoc />
        public void Unlock()
        {
            hardwareTypeObject.Unlock();
            IsLocked = false;
        }

        #endregion

        #region Export

        /// <summary>
        /// Write this to an xml file via the given exporter
        /// </summary>
        public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            hardwareTypeObject.WriteToXml(decider, parameters, exporter, cancellationToken);
            // Closes an element that this method does not open here. This relies on the type
            // object's WriteToXml leaving exactly one element open.
            exporter.WriteEndElement();
        }

        #endregion

        #region IEquatable<IHardware> methods

        /// <summary>
        /// Check equality of two hardwares based on their IDs.
        /// </summary>
        /// <param name="other">Other hardware for comparison.</param>
        /// <returns>If the two instances are equal.</returns>
        public bool Equals([AllowNull] IHardware other)
        {
            // Equality by ID only, which is consistent with GetHashCode.
            return other is not null && ID == other.ID;
        }

        /// <summary>
        /// Check equality of two hardwares based on their IDs.
        /// </summary>
        /// <param name="obj">Other hardware for comparison.</param>
        /// <returns>If the two instances are equal.</returns>
        public override bool Equals([AllowNull] object obj)
        {
            return (obj is IHardware other) && Equals(other);
        }

        /// <summary>
        /// Gets the hashcode of the ID.
        /// </summary>
        /// <returns>The hascode.</returns>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        #endregion
    }
}
