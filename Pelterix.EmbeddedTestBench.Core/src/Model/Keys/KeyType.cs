/*
 * KeyType is the serializable model for a key type: a Guid identifier, name, comment, description
 * and an optional icon as raw bytes. Equality rests on the Guid alone. CreateDeepCopy keeps that
 * Guid and the lock state. Lock state and the IsSelected flag live only in memory. WriteToXml
 * emits the text fields as caption entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;

namespace Pelterix.EmbeddedTestBench.Core.Model.Keys
{
    [DataContract(IsReference = true)]
    public class KeyType : ModelBase, IKeyType
    {
        #region Properties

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

        private string comment;

        [DataMember]
        public string Comment
        {
            get => comment;
            set => SetProperty(ref comment, value);
        }

        private string description;

        [DataMember]
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        /// <summary>
        /// Nullable raw image bytes; the copy constructor assigns the same array reference, so a
        /// copy and its source share the bytes.
        /// </summary>
        private byte[]? icon;

        [DataMember]
        public byte[]? Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        /// <summary>
        /// Not serialized and raises no notification; a deserialized type starts unlocked, and a
        /// copy takes over its source's value.
        /// </summary>
        public bool IsLocked { get; private set; }

        private bool isSelected;

        /// <summary>
        /// Raises changing and changed notifications on every assignment, even when the value is
        /// the same; it is not serialized.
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

        /// <summary>
        /// Only the Guid and flags are set; name, comment, description and icon stay null until
        /// assigned or deserialized.
        /// </summary>
        public KeyType()
        {
            identifier = Guid.NewGuid();
            isSelected = false;
            IsLocked = false;
        }

        /// <summary>
        /// Keeps the source's Guid and lock state, so Equals treats the copy as the same type;
        /// isSelected is not copied and starts false.
        /// </summary>
        private KeyType(KeyType keyType)
        {
            ArgumentNullException.ThrowIfNull(keyType);

            identifier = keyType.identifier;
            description = keyType.Description;
            name = keyType.Name;
            comment = keyType.Comment;
            icon = keyType.Icon;
            IsLocked = keyType.IsLocked;
        }
        #endregion

        #region Deep Copy

        public IKeyType CreateDeepCopy()
        {
            return new KeyType(this);
        }

        #endregion

        /// <summary>
        /// Throws ArgumentNullException for null instead of returning false; otherwise two types
        /// are equal exactly when their Guids match, whatever their names.
        /// </summary>
        public bool Equals(IKeyType? other)
        {
            ArgumentNullException.ThrowIfNull(other, nameof(other));

            if (identifier == other.Identifier)
            {
                return true;
            }

            return false;
        }

        #region Lock / Unlock

        public void Lock()
        {
            IsLocked = true;
        }

        public void Unlock()
        {
            IsLocked = false;
        }

        #endregion

        /// <summary>
        /// Emits Name, the Identifier Guid as a string, Description and Comment, in that order; the
        /// icon bytes are not exported.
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
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Comment), StringLUT.Key_Comment,
                Comment, cancellationToken);
        }
    }
}
