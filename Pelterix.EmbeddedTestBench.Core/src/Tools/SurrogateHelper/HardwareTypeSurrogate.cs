using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;

namespace Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

/// <summary>
/// The external type surrogate for the <see cref="IHardwareType"/>.
/// </summary>
[DataContract(IsReference = true)]
public sealed partial class HardwareTypeSurrogate : IHardwareType
{
    /// <summary>
    /// Constant signature guid.
    /// </summary>
    public static Guid SurrogateGuid
    {
        // A new Guid is built on every get, but from a fixed string, so every call returns the
        // same value.
        get => new(@"{bb517109-dba5-49d5-a33b-705e49391054}");
    }

    /// <summary>
    /// Gets the id for the <see cref="IUniqueIdentifier"/>.
    /// Not Meant for Usage outside the surrogate.
    /// It has to be public to be serializable.
    /// </summary>
    /// <value>The identifier.</value>
    [DataMember(EmitDefaultValue = false)]
    public Guid ID { get; init; }

    /// <summary>
    /// Initializes a new instance of the <see cref="HardwareTypeSurrogate"/> class.
    /// </summary>
    /// <param name="hardware">The hardware.</param>
    public HardwareTypeSurrogate(IHardwareType hardware)
    {
        // A null hardware throws here instead of failing later on the ID access.
        ArgumentNullException.ThrowIfNull(hardware);
        // Only the ID is kept. The other interface members return null, false or do nothing,
        // because loading swaps the surrogate back to the project's hardware.
        ID = hardware.ID;
    }

    #region interface implementation

    /// <inheritdoc />
    public IHardware HardwareContainer => null;

    /// <inheritdoc />
    public bool IsDirty => false;

    /// <inheritdoc />
    public bool IsLocked => false;

    /// <inheritdoc />
    public event PropertyChangedEventHandler PropertyChanged;

    /// <inheritdoc />
    public event PropertyChangingEventHandler PropertyChanging;

    /// <inheritdoc />
    public void Initialize()
    {
    }

    /// <inheritdoc />
    public void Shutdown()
    {
    }

    /// <inheritdoc />
    public HardwareComPortMapper CreateMapperIfAvailable() => null;

    /// <inheritdoc />
    public void OverwriteFromMapper(HardwareComPortMapper mapper)
    {
    }

    /// <inheritdoc />
    public void RemoveDirtyState()
    {
    }

    /// <inheritdoc />
    public void SetDirty()
    {
    }

    /// <inheritdoc />
    public void Dispose()
    {
    }

    /// <inheritdoc />
    public IHardwareType CreateDeepCopy(IHardware parent) => null;

    /// <inheritdoc />
    public bool Equals(IHardwareType other) => false;

    /// <inheritdoc />
    public void Lock()
    {
    }

    /// <inheritdoc />
    public void Unlock()
    {
    }
    #endregion
}
