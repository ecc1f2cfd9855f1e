/*
 * A type that keys point to through IKey.KeyType. Besides its name, description, comment and Guid
 * identifier, it stores an icon as raw bytes and a selection flag.
 */
using System;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Keys
{
    public interface IKeyType : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier,
        ICanBeDirty, IDeepCopyable<IKeyType>, IEquatable<IKeyType>, ILockable, IXmlExportable
    {
        string Name { get; set; }
        string Description { get; set; }
        Guid Identifier { get; }

        byte[] Icon { get; set; }

        string Comment { get; set; }

        bool IsSelected { get; set; }

    }
}
