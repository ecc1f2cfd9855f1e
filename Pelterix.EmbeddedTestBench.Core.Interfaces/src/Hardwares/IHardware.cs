/*
 * A hardware entry in a project. It combines identity, change tracking, deep copying, locking,
 * localizable naming and XML export. It also links to the metadata of its hardware type and to the
 * IHardwareType instance bound to it.
 */
using System;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;

public interface IHardware : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty, IDeepCopyable<IHardware>,
    IEquatable<IHardware>, ILocalizableDisplayNameAndDescription, ILockable, IXmlExportable
{
    IHardwareTypeMetadata HardwareTypeMetadata { get; }

    IHardwareType HardwareTypeObject { get; }
}
