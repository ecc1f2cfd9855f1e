/*
 * Describes the sample hardware type to the host without holding any state of its own: a fixed ID,
 * localized texts, the single ComPortName property, and methods that create and recognize
 * SampleHardwareType instances. Equality and hashing go by ID alone, so any two instances of this
 * class count as the same metadata.
 */
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.HardwareTypes.Metadata
{
    /// <summary>
    /// Defines the metadata of the Sample hardware type.
    /// </summary>
    public sealed class SampleHardwareTypeMetadata : IHardwareTypeMetadata
    {
        /// <inheritdoc/>
        public Guid ID => Guid.Parse("{00d37293-83f8-4228-8b4a-3b3e5e36185d}");

        /// <inheritdoc/>
        [Localizable(true)]
        public string DisplayName => StringLUT.STEP_PROP_SampleHardware_DisplayName;

        /// <inheritdoc/>
        [Localizable(true)]
        public string Description => StringLUT.STEP_PROP_SampleHardware_Description;

        /// <inheritdoc/>
        public string ReferenceName => "SampleHardwareType";

        /// <inheritdoc/>
        public IEnumerable<IHardwarePropertyMetadata> HardwareProperties
        {
            get
            {
                // The property list is built anew on each enumeration and yields one entry; the
                // name comes from nameof(SampleHardwareType.ComPortName), so it stays tied to the
                // real property.
                yield return new SimpleHardwarePropertyMetadata(Guid.Parse("{498C8342-8B7C-455A-A57A-BFEA7E0B029F}"), nameof(SampleHardwareType.ComPortName), false, StringLUT.HWTYPE_PROPERTY_ComPortName_DisplayName, StringLUT.HWTYPE_PROPERTY_ComPortName_Description);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleHardwareTypeMetadata"/> class.
        /// </summary>
        public SampleHardwareTypeMetadata()
        {
        }

        /// <inheritdoc/>
        public IHardwareTypeMetadata CreateDeepCopy()
        {
            // No need to clone metadata, because they are stateless!
            return new SampleHardwareTypeMetadata();
        }

        /// <inheritdoc/>
        public IHardwareType CreateHardwareType(IHardware hardware)
        {
            ArgumentNullException.ThrowIfNull(hardware);

            return new SampleHardwareType(hardware);
        }

        /// <inheritdoc/>
        public bool CreatesEquivalentHardwareTypes(IHardwareType hardwareType)
        {
            ArgumentNullException.ThrowIfNull(hardwareType);

            // True only when the runtime type is SampleHardwareType as judged by
            // Type.IsEquivalentTo; any other hardware type gives false.
            return hardwareType.GetType().IsEquivalentTo(typeof(SampleHardwareType));
        }

        /// <inheritdoc/>
        public bool Equals(IHardwareTypeMetadata? other)
        {
            if (other is null)
            {
                return false;
            }

            // Identity is the ID alone; display texts are not compared, so metadata localized into
            // another language still equals this one.
            return this.ID.Equals(other.ID);
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // Any object that is not an IHardwareTypeMetadata becomes null here and so compares
            // false.
            return this.Equals(obj as IHardwareTypeMetadata);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Gives, for example, "SampleHardwareType: " followed by the localized display name.
            return this.ReferenceName + ": " + this.DisplayName;
        }
    }
}
