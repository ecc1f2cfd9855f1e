/*
 * A key in a project, with a name, description, type, category, identifier, link and comment.
 * KeyToCsvSorted builds a separator-joined string from the listed properties and their names,
 * using a semicolon unless another separator is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;

public interface IKey : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty,
    IDeepCopyable<IKey>, IEquatable<IKey>, ILockable, IXmlExportable
{
    string Name { get; set; }
    string Description { get; set; }
    IKeyType KeyType { get; set; }
    IKeyCategory Category { get; set; }
    string Identifier { get; set; }

    string Link { get; set; }
    string Comment { get; set; }

    string KeyToCsvSorted(IList<IKeyPropertyWithNames> relevantKeyPropertiesNames, string separator = ";");
    void UseValuesFrom(IKey other);
}
