using System.ComponentModel;
using System.Runtime.Serialization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// Common base of all model elements: change notification, a unique ID, dirty tracking and
/// round-tripping of unknown serialized data.
/// </summary>
public interface IModelBase : INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty,
    IExtensibleDataObject
{
}
