/*
 * KeyCategory is the serializable model for a key category, identified by a Guid and carrying a
 * name and description. Copies keep the Guid, and Equals compares only that Guid, so a copy equals
 * its source. Lock state is serialized, and IsSelected is a transient flag that is not serialized.
 * WriteToXml emits the category's fields as caption entries.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;

namespace Pelterix.EmbeddedTestBench.Core.Model.Keys
{
    [DataContract(IsReference = true)]
    public class KeyCategory : ModelBase, IKeyCategory
    {
        #region Properties

        /// <summary>
        /// Fresh categories get a new Guid; copies and deserialized instances keep the stored one,
        /// which is the sole basis of Equals.
        /// </summary>
        private Guid identifier;

        [DataMember]
        public Guid Identifier
        {
            get => identifier;
            set => SetProperty(ref identifier, value);
        }

        private string name;

        [DataMember]
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private string description;

        [DataMember]
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }
        
        // ReSharper disable once InconsistentNaming
        private bool isLocked;

        [DataMember]
        public bool IsLocked
        {
            get => isLocked;
            set => SetProperty(ref isLocked, value);
        }

        private bool isSelected;

        /// <summary>
        /// Raises changing and changed notifications on every assignment, even when the value does
        /// not change; it has no DataMember, so it is not serialized.
        /// </summary>
        public bool IsSelected 
        {
            get => isSelected;
            set
            {
                InvokePropertyChanging(nameof(IsSelected));
                isSelected = value;
                InvokePropertyChanged(nameof(IsSelected));
            }   
        }

        #endregion Properties

        #region Constructor

        public KeyCategory()
        {
            identifier = Guid.NewGuid();
            name = string.Empty;
            description = string.Empty;
            isSelected = false;
        }

        /// <summary>
        /// Name and Description go through their property setters, while identifier is set
        /// directly; isLocked and isSelected are not copied, so the copy starts unlocked and
        /// unselected.
        /// </summary>
        private KeyCategory(IKeyCategory other)
        {
            ArgumentNullException.ThrowIfNull(nameof(other));

            Description = other.Description;
            identifier = other.Identifier;
            Name = other.Name;
        }

        #endregion

        #region Deep Copy

        public IKeyCategory CreateDeepCopy()
        {
            return new KeyCategory(this);
        }

        #endregion

        /// <summary>
        /// A null other makes the lifted Guid comparison false, so null never equals a category.
        /// </summary>
        public bool Equals(IKeyCategory? other)
        {
            return Identifier == other?.Identifier;
        }

        #region Lock / Unlock

        /// <summary>
        /// Writes the field directly, so unlike the IsLocked setter no property notification is
        /// raised.
        /// </summary>
        public void Lock()
        {
            isLocked = true;
        }

        public void Unlock()
        {
            isLocked = false;
        }

        #endregion

        /// <summary>
        /// Emits Name, the Identifier Guid as a string, and Description, in that order.
        /// </summary>
        public void WriteToXml(IExportElementDecider decider,
            ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Name), StringLUT.Key_Name,
                Name, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Identifier), StringLUT.Key_Identifier,
                Identifier.ToString(), cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Description), StringLUT.Key_Description,
                Description, cancellationToken);
        }
    }
}
