/*
 * Root of a test project. It holds the version, name and description, the test specifications and
 * hardware entries, the key, key type and key category collections, and the export settings.
 * Specifications and hardware are exposed as read-only notifying collections and are changed
 * through the Add, Move and Remove methods. Keys, key types and categories are observable
 * collections that callers edit directly. The project itself is lockable, deep-copyable and
 * exportable.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestProject : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging,
    IUniqueIdentifier, ICanBeDirty, ILockable, IDeepCopyable<ITestProject>, IXmlExportable
{
    Version Version { get; }
    string DisplayName { get; set; }
    string Description { get; set; }

    INotificationReadOnlyCollection<ITestSpecification> TestSpecifications { get; }
    INotificationReadOnlyCollection<IHardware> Hardwares { get; }

    ObservableCollection<IKey> Keys { get; }
    ObservableCollection<IKeyType> KeyTypes { get; }
    ObservableCollection<IKeyCategory> KeyCategories { get; }

    IExportSettings ExportSettings { get; set; }

    void AddEmptyTestSpecification(string displayName);
    void AddEmptyHardware(string displayName);
    void AddTestSpecificationAsCopy(ITestSpecification testSpecification);
    void MoveTestSpecification(int oldIndex, int newIndex);
    bool Remove(ITestSpecification testSpecification);
    void AddHardwareAsCopy(IHardware hardware);
    bool Remove(IHardware hardware);
}
