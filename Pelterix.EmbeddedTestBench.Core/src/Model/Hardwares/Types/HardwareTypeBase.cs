using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;

/// <summary>
/// Provides abstract base class for all hardware types.
/// </summary>
[DataContract(IsReference = true)]
public abstract class HardwareTypeBase : ModelBase, IHardwareType, IModelBase, ILockable
{
    private bool disposed;
    private bool isLocked;

    /// <summary>
    /// DataContractSerializer does not run constructors, so the null check below does not cover
    /// deserialized instances.
    /// </summary>
    [DataMember]
    public IHardware HardwareContainer { get; private set; }
    public bool IsLocked
    {
        get => isLocked;
        private set
        {
            // Raises PropertyChanged only on a real change, so repeated Lock or Unlock calls are
            // silent.
            if (value != isLocked)
            {
                isLocked = value;
                InvokePropertyChanged(nameof(IsLocked));
            }
        }
    }

    /// <exception cref="ArgumentNullException"><paramref name="hardwareContainer"/> is <see langword="null"/>.</exception>
    protected HardwareTypeBase(IHardware hardwareContainer)
    {
        HardwareContainer = hardwareContainer ?? throw new ArgumentNullException(nameof(hardwareContainer));
    }

    public void Dispose()
    {
        Dispose(true);
        // After an explicit dispose, the finalizer must not run Dispose(false) again.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Overrides must not touch other managed objects when disposing is false, because the
    /// finalizer calls this.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            disposed = true;
        }
    }

    ~HardwareTypeBase()
    {
        Dispose(false);
    }

    public void Lock() => IsLocked = true;

    public void Unlock() => IsLocked = false;

    public abstract void Initialize();

    public abstract void Shutdown();

    /// <summary>
    /// Null means this hardware type offers no COM port mapper.
    /// </summary>
    public virtual HardwareComPortMapper CreateMapperIfAvailable() => null;

    public virtual void OverwriteFromMapper(HardwareComPortMapper mapper)
    { }

    public abstract IHardwareType CreateDeepCopy(IHardware parent);

    /// <summary>
    /// Equality and hashing use ID only, so two instances with the same ID are equal whatever their
    /// class.
    /// </summary>
    public bool Equals(IHardwareType other) => other is null ? false : ID == other.ID;

    public override bool Equals(object obj) => obj is IHardwareType other && Equals(other);

    public override int GetHashCode() => ID.GetHashCode();

    public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);
        // Checked before anything is written, so a cancelled export adds no entries.
        cancellationToken.ThrowIfCancellationRequested();

        // Uses the runtime class name, so renaming a subclass changes exported data.
        exporter.CreateKeyValue("Name", GetType().Name, cancellationToken);
        // The texts come from the container, not from the type attribute; only the key names reuse
        // metadata members.
        exporter.CreateKeyValue(nameof(HardwareTypeMetadata.DisplayName), HardwareContainer.DisplayName, cancellationToken);
        exporter.CreateKeyValue(nameof(HardwareTypeMetadata.ID), ID.ToString(), cancellationToken);
        exporter.CreateKeyValue(nameof(HardwareTypeMetadata.Description), HardwareContainer.Description, cancellationToken);

        // Left open here: overrides write their parameters inside it after calling base.
        exporter.StartElement("HardwareSpecificParameters");
    }
}
