using System;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;

/// <summary>
/// The live part of a hardware; it keeps its parent hardware and is copied along with it.
/// </summary>
public interface IHardwareType : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty,
    IDisposable, ICompositeDeepCopyable<IHardwareType, IHardware>, IEquatable<IHardwareType>, ILockable, IXmlExportable
{
    /// <summary>
    /// The parent given when the hardware type was created or copied.
    /// </summary>
    IHardware HardwareContainer { get; }

    /// <summary>
    /// Initializes the hardware for use (allowing e.g. to open a port).
    /// </summary>
    void Initialize();
    /// <summary>
    /// Shuts the initialized hardware down and frees its resources (allowing e.g. to close a port).
    /// </summary>
    void Shutdown();

    /// <summary>
    /// Creates a hardware map if there is one available.
    /// </summary>
    /// <returns>A HardwareMap or null.</returns>
    HardwareComPortMapper? CreateMapperIfAvailable();

    /// <summary>
    /// Overrides value from properties with ones from the mapper.
    /// </summary>
    /// <param name="mapper">A value for the properties of this hardware type.</param>
    void OverwriteFromMapper(HardwareComPortMapper mapper);

}
