/*
 * Describes the multiplexer hardware type to the host: its ID, its localized names, its two
 * editable properties and a factory for Mux34970AHardwareType. An instance holds no state, so
 * CreateDeepCopy simply makes a new one. Equality and the hash code rest on the ID alone, so any
 * metadata object with the same ID counts as equal to this one.
 */
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes.Metadata;

/// <summary>
/// Defines the metadata of the <see cref="Mux34970AHardwareType"/>; the ID is the GUID of its
/// HardwareType attribute and the properties carry the editor GUIDs of its HardwareProperty
/// attributes.
/// </summary>
public sealed class Mux34970AHardwareTypeMetadata : IHardwareTypeMetadata
{
    /// <inheritdoc/>
    public Guid ID => Guid.Parse("{AA8EB109-F859-4957-859B-7A8229D1CC9B}");

    /// <inheritdoc/>
    [Localizable(true)]
    public string DisplayName => StringLUT.HWTYPE_Mux34970_DisplayName;

    /// <inheritdoc/>
    [Localizable(true)]
    public string Description => StringLUT.HWTYPE_Mux34970_Description;

    /// <inheritdoc/>
    public string ReferenceName => nameof(Mux34970AHardwareType);

    /// <inheritdoc/>
    public IEnumerable<IHardwarePropertyMetadata> HardwareProperties
    {
        // This is an iterator, so every enumeration creates new property metadata objects.
        get
        {
            yield return new SimpleHardwarePropertyMetadata(Guid.Parse("{498C8342-8B7C-455A-A57A-BFEA7E0B029F}"), nameof(Mux34970AHardwareType.ComPortName), false, StringLUT.HWTYPE_PROPERTY_ComPortName_DisplayName, StringLUT.HWTYPE_PROPERTY_ComPortName_Description);
            // This GUID is the same as the one on the PropertyEditor attribute of
            // Mux34970AModuleConfigEditor.
            yield return new SimpleHardwarePropertyMetadata(Guid.Parse("{E8C966CB-5BD1-4AB9-82D0-AA43652E9D92}"), nameof(Mux34970AHardwareType.ModuleConfiguration), false, StringLUT.HWTYPE_PROPERTY_ModuleConfig_DisplayName, StringLUT.HWTYPE_PROPERTY_ModuleConfig_Description);
        }
    }

    /// <inheritdoc/>
    public IHardwareTypeMetadata CreateDeepCopy() => new Mux34970AHardwareTypeMetadata();

    /// <inheritdoc/>
    public IHardwareType CreateHardwareType(IHardware hardware)
    {
        ArgumentNullException.ThrowIfNull(hardware);

        return new Mux34970AHardwareType(hardware);
    }

    /// <inheritdoc/>
    public bool CreatesEquivalentHardwareTypes(IHardwareType hardwareType)
    {
        // A null argument is rejected with ArgumentNullException instead of failing at the GetType
        // call.
        ArgumentNullException.ThrowIfNull(hardwareType);

        // The comparison is against the exact type, so a subclass of Mux34970AHardwareType does
        // not count as equivalent.
        return hardwareType.GetType().IsEquivalentTo(typeof(Mux34970AHardwareType));
    }

    /// <inheritdoc/>
    public bool Equals(IHardwareTypeMetadata? other) => other is not null && ID.Equals(other.ID);

    /// <inheritdoc/>
    public override bool Equals(object? obj) => Equals(obj as IHardwareTypeMetadata);

    /// <inheritdoc/>
    public override int GetHashCode() => ID.GetHashCode();

    /// <inheritdoc/>
    public override string ToString() => ReferenceName + ": " + DisplayName;
}
