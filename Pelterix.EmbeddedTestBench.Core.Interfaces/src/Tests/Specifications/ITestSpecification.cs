using System.Collections.Generic;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;

/// <summary>
/// A test specification is copied into a new parent project.
/// </summary>
public interface ITestSpecification : ICompositeDeepCopyable<ITestSpecification, ITestProject>, ILockable, IModelBase,
    INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty, IXmlExportable
{
    string DisplayName { get; set; }
    string Author { get; set; }
    string Description { get; set; }

    /// <summary>
    /// Null has no effect; false skips the specification in a run.
    /// </summary>
    bool? IsEnabled { get; set; }

    bool Repeat { get; set; }
    bool StopRepeating { get; set; }
    RepeatMode RepeatMode { get; set; }
    int SelectedRepetitions { get; set; }

    /// <summary>
    /// The parent project.
    /// </summary>
    ITestProject TestProject { get; }

    /// <summary>
    /// Read-only; test cases change through the methods below.
    /// </summary>
    INotificationReadOnlyCollection<ITestCase> TestCases { get; }

    /// <summary>
    /// Each key with the test cases that use it.
    /// </summary>
    IList<KeyValuePair<IKey, IList<ITestCase>>> TestCaseKeys { get; }

    ITestCase AddNewTestCase(string displayName);
    void AddAsCopy(ITestCase testCase);
    void MoveTestCase(int oldIndex, int newIndex);
    bool RemoveTestCase(ITestCase testCaseToRemove);

    /// <summary>
    /// Internal; it recomputes IsEnabled from the child test cases.
    /// </summary>
    internal void UpdateOwnEnabledState();
}
