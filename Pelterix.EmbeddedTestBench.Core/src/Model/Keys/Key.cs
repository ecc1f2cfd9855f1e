/*
 * Key is the serializable model for one project key: an identifier with name, link, comment and
 * description, plus references to an IKeyType and an IKeyCategory. The same data can be copied,
 * flattened into a CSV row, rebuilt from a CSV row, or written to an exporter. For CSV,
 * GetCsvRelevantProperties builds the column list and KeyToCsvSorted writes values in that order.
 * CreateKeyFromCsv matches columns to properties by their localized display names. Type and
 * category come back from it only as name strings, so the caller must resolve them to objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Keys
{
    /// <summary>
    /// IsReference makes DataContract serialization keep object identity, so a KeyType or
    /// KeyCategory shared by several keys is written once and referenced elsewhere.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Key : ModelBase, IKey
    {
        #region Properties

        private IKeyType keyType;

        /// <summary>
        /// Holds a reference to a shared type object; CSV and XML output use only its Name.
        /// </summary>
        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Type")]
        public IKeyType KeyType
        {
            get { return keyType; }
            set { SetProperty(ref keyType, value); }
        }

        private string identifier;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Identifier")]
        public string Identifier
        {
            get { return identifier; }
            set { SetProperty(ref identifier, value); }
        }

        private string link;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Link")]
        public string Link
        {
            get { return link; }
            set { SetProperty(ref link, value); }
        }

        private string comment;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Comment")]
        public string Comment
        {
            get { return comment; }
            set { SetProperty(ref comment, value); }
        }

        private string name;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Name")]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        // ReSharper disable once InconsistentNaming
        private bool isLocked;

        /// <summary>
        /// Serialized, but IgnoreProperty keeps it out of CSV, and neither the copy constructor nor
        /// UseValuesFrom copies it.
        /// </summary>
        [DataMember]
        public bool IsLocked
        {
            get { return isLocked; }
            set { SetProperty(ref isLocked, value); }
        }

        private string description;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Description")]
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        private IKeyCategory category;

        [DataMember]
        [PropertyDisplayName(typeof(StringLUT), "Key_Category")]
        public IKeyCategory Category
        {
            get => category;
            set => SetProperty(ref category, value);
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// keyType and category start null; GetPropertyValueAsString and WriteToXml turn a null
        /// type or category into an empty string.
        /// </summary>
        public Key()
        {
            keyType = null;
            identifier = string.Empty;
            name = string.Empty;
            isLocked = false;
            description = string.Empty;
            comment = string.Empty;
            link = string.Empty;
        }

        /// <summary>
        /// Copies every content field except isLocked, so the new key starts unlocked; KeyType and
        /// Category are assigned by reference, not cloned.
        /// </summary>
        public Key(IKey other)
        {
            ArgumentNullException.ThrowIfNull(other);

            keyType = other.KeyType;
            identifier = other.Identifier;
            link = other.Link;
            comment = other.Comment;
            description = other.Description;
            name = other.Name;
            category = other.Category;
        }

        /// <summary>
        /// Used only by CreateKeyFromCsv. keyType and category stay null because a CSV row carries
        /// only their names, which are returned beside the key.
        /// </summary>
        private Key(string kIdentifier, string kLink, string kComment, string kName, string kDescription)
        {
            identifier = kIdentifier;
            link = kLink;
            comment = kComment;
            description = kDescription;
            name = kName;
        }

        #endregion

        #region Deep Copy

        /// <summary>
        /// The copy shares the source's KeyType and Category instances, so changing one of those
        /// objects affects both keys.
        /// </summary>
        public IKey CreateDeepCopy()
        {
            return new Key(this);
        }

        #endregion

        #region Equals

        /// <summary>
        /// Identity is the Identifier string alone, e.g. keys "K1"/"Speed" and "K1"/"Torque" are
        /// equal while "K1" and "k1" are not.
        /// </summary>
        public bool Equals(IKey other)
        {
            // do not compare the Link! the Link has no influence to the content of the object

            return Identifier == other?.Identifier;
        }

        #endregion

        #region Helper methods

        public void Lock()
        {
            IsLocked = true;
        }

        public void Unlock()
        {
            IsLocked = false;
        }

        /// <summary>
        /// Each value is followed by the separator, trailing one included, e.g. Identifier "K1" and
        /// Name "Speed" with ";" give "K1;Speed;"; ignored properties add an empty value plus
        /// separator.
        /// </summary>
        public string KeyToCsvSorted(IList<IKeyPropertyWithNames> relevantKeyPropertiesNames, string separator = ";")
        {
            ArgumentNullException.ThrowIfNull(relevantKeyPropertiesNames);

            var csvStringBuilder = new StringBuilder();

            foreach (var propWithName in relevantKeyPropertiesNames)
            {
                csvStringBuilder.Append(GetPropertyValueAsString(propWithName.IKeyProperty));
                csvStringBuilder.Append(separator);
            }

            return csvStringBuilder.ToString();
        }

        /// <summary>
        /// Copies the same fields as the copy constructor, but writes them directly rather than
        /// through the setters, so SetProperty is not called for them.
        /// </summary>
        public void UseValuesFrom(IKey other)
        {
            ArgumentNullException.ThrowIfNull(other);

            keyType = other.KeyType;
            identifier = other.Identifier;
            link = other.Link;
            comment = other.Comment;
            description = other.Description;
            name = other.Name;
            category = other.Category;
        }

        /// <summary>
        /// Walks Key's public properties by reflection, skips those listed in IgnoreProperty, and
        /// pairs each with its localized display name, falling back to the property name; the
        /// result is both the CSV header and the column order for KeyToCsvSorted.
        /// </summary>
        public static IList<IKeyPropertyWithNames> GetCsvRelevantProperties()
        {
            var ret = new List<IKeyPropertyWithNames>();
            var type = typeof(Key);
            foreach (var prop in type.GetProperties())
            {
                if (IgnoreProperty(prop.Name)) continue;
                var nameWithAttr = GetDisplayName(prop.Name);
                if (nameWithAttr == null)
                {
                    nameWithAttr = prop.Name;
                }
                ret.Add(new KeyPropertyWithNames(prop, nameWithAttr));
            }

            return ret;
        }

        /// <summary>
        /// idxForProperties maps a column index to a header display name. With (0, Identifier
        /// header) and (2, Name header), the line "K1;x;Speed" gives Identifier "K1", Name "Speed"
        /// and an empty Link. Item2 and Item3 of the result are the raw type and category names.
        /// </summary>
        public static Tuple<IKey, string, string> CreateKeyFromCsv(IList<Tuple<int, string>> idxForProperties,
            string keyLine, string separator = ";")
        {
            // A null or empty line throws ArgumentException before any splitting happens.
            ArgumentException.ThrowIfNullOrEmpty(keyLine);

            var splittedKeys = keyLine.Split(separator);

            var kIdentifier = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Identifier));
            var kLink = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Link));
            var kComment = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Comment));
            var kName = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Name));
            var kDescription = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Description));
            var kType = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(KeyType));
            var kCategory = GetValueByPropertyNameMapping(idxForProperties, splittedKeys, nameof(Category));

            return new Tuple<IKey, string, string>(new Key(kIdentifier, kLink, kComment, kName,
                kDescription), kType, kCategory);
        }

        #endregion

        #region Export

        /// <summary>
        /// Writes eight caption entries in a fixed order: Name, ID, Identifier, type name, category
        /// name, Description, Link, Comment. A missing type or category is written as an empty
        /// string.
        /// </summary>
        public void WriteToXml(IExportElementDecider decider,
            ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Name), StringLUT.Key_Name,
                Name, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(ID), StringLUT.ID,
                ID.ToString(), cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Identifier), StringLUT.Key_Identifier,
                Identifier, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(KeyType), StringLUT.Key_Type,
                KeyType?.Name ?? string.Empty, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Category), StringLUT.Key_Category,
                Category?.Name ?? string.Empty, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Description), StringLUT.Key_Description,
                Description, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Link), StringLUT.Key_Link,
                Link, cancellationToken);
            exporter.CreateProjectKeysKeyValueCaptionEntries(nameof(Comment), StringLUT.Key_Comment,
                Comment, cancellationToken);
        }

        #endregion


        #region Private Helpers

        /// <summary>
        /// Finds the column whose header equals the property's localized display name. A property
        /// with no matching column yields an empty string. A line with fewer fields than the
        /// matched index throws IndexOutOfRangeException.
        /// </summary>
        private static string GetValueByPropertyNameMapping(IList<Tuple<int, string>> idxForProperties,
            string[] keyPropertiesValues, string nameOfProperty)
        {
            var value = idxForProperties.FirstOrDefault(x => x.Item2 == GetDisplayName(nameOfProperty));
            return value == null ? string.Empty : keyPropertiesValues[value.Item1];
        }

        /// <summary>
        /// Reads the PropertyDisplayName attribute of the named Key property and returns its
        /// localized text, so the matches depend on the current UI culture.
        /// </summary>
        private static string GetDisplayName(string propertyName)
        {
            ArgumentException.ThrowIfNullOrEmpty(propertyName);

            var type = typeof(Key);
            var prop = type.GetProperty(propertyName);
            var attr = prop?.GetCustomAttributes(typeof(PropertyDisplayNameAttribute), true).Cast<PropertyDisplayNameAttribute>().Single();

            return attr?.LocalizedDisplayName();
        }

        /// <summary>
        /// KeyType and Category are rendered by their Name, and other properties by ToString. Null
        /// values and ignored properties give an empty string.
        /// </summary>
        private string GetPropertyValueAsString(PropertyInfo prop)
        {
            if (IgnoreProperty(prop.Name)) return string.Empty;
            if (prop.Name == "KeyType")
            {
                if (prop.GetValue(this, null) is IKeyType mType) return mType.Name;
            }
            else if (prop.Name == "Category")
            {
                if (prop.GetValue(this, null) is IKeyCategory mCategory) return mCategory.Name;
            }
            else
            {
                var retVal = prop.GetValue(this, null);
                if (retVal != null) return retVal.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the exclusion list on every call; these four names are left out of both the CSV
        /// header and the CSV values.
        /// </summary>
        private static bool IgnoreProperty(string name)
        {
            // we don't need the following properties in our csv export
            return (new List<string> { "IsLocked", "ID", "IsDirty", "ExtensionData"}).Any(prop => prop == name);
        }

        #endregion
    }
}
