/*
 * A category that keys point to through IKey.Category. It has a name, a description, a Guid
 * identifier and a selection flag, and shares the same change-tracking, copying, locking and
 * export contracts as keys.
 */
using System;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Keys
{
    public interface IKeyCategory : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging,  IUniqueIdentifier,
        ICanBeDirty, IDeepCopyable<IKeyCategory>, IEquatable<IKeyCategory>, ILockable, IXmlExportable
    {
        string Name { get; set; }
        string Description { get; set; }
        bool IsSelected { get; set; }
        Guid Identifier { get; }

    }
}
