/*
 * Links a hardware entry, identified by its Guid, to a COM port name. IHardwareType can create
 * such a mapper and can apply one back onto its own properties. Equality and the hash code use
 * only HardwareID, so two mappers for the same hardware compare equal whatever their names or
 * ports. Because Equals(object) uses an as-cast, any object that is not a mapper compares unequal.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;

public sealed class HardwareComPortMapper : IEquatable<HardwareComPortMapper>
{
    private string comPortName;

    public Guid HardwareID { get; set; }
    public string HardwareName { get; set; }

    public string ComPortName
    {
        get => comPortName;
        // Null is rejected both here and in the constructor, so ComPortName is never null.
        // HardwareName has no such check and can be null.
        set => comPortName = value ?? throw new ArgumentNullException(nameof(value));
    }

    public HardwareComPortMapper(Guid hardwareID, string hardwareName, string comPortName)
    {
        this.comPortName = comPortName ?? throw new ArgumentNullException(nameof(comPortName));
        HardwareID = hardwareID;
        HardwareName = hardwareName;
    }

    #region Implementation of IEquatable<HardwareComPortMapper>

    public bool Equals(HardwareComPortMapper? other)
    {
        if (other == null)
        {
            return false;
        }

        return HardwareID == other.HardwareID;
    }

    #endregion

    #region Overrides of Object

    /// <inheritdoc />
    public override bool Equals(object? obj)
    {
        return Equals(obj as HardwareComPortMapper);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        return HardwareID.GetHashCode();
    }

    #endregion
}
