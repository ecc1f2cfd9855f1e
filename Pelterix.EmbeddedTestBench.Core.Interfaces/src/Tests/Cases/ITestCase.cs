using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;

/// <summary>
/// A test case is copied into a new parent specification.
/// </summary>
public interface ITestCase : ICompositeDeepCopyable<ITestCase, ITestSpecification>, ILockable, IModelBase,
    INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty, IXmlExportable
{
    string DisplayName { get; set; }
    string Description { get; set; }
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// This is a quick-fix for the situation, when an activatable test case was deactivated for a session and forgotten to reactivate it for the next session.
    /// If the value is null, it has no effect on the test case.
    /// If is is set to false, the test case gets skipped during test plan execution (Warning: the referenced hardware types are not deactivated).
    /// If is is set to true, the test case gets executed if the active settings of the parent test specification sub tree permit so.
    /// </summary>
    bool? IsEnabled { get; set; }

    /// <summary>
    /// Changes the on demand repetition mode to "always repeat".
    /// <strong>Set to true</strong>: test case repeats in a loop without waiting for each test case repeat to be reactivated manually.
    /// <strong>Set to false</strong>: test case repeats elements of the loop only if each repetition was previously reactivated manually.
    /// Does <b>NOT</b> compare to the <see cref="RepeatMode"/>.
    /// </summary>
    bool Repeat { get; set; }

    /// <summary>
    /// Switches enumerating amount of test repetitions active.
    /// This property will also be updated if the other test case properties <see cref="Repeat"/> or <see cref="SelectedRepetitions"/> are changed.
    /// Please refer to the <b>Configuration mode section of the User Manual</b> for further information.
    /// </summary>
    bool StopRepeating { get; set; }

    /// <summary>
    /// Changes If repeat mode is <see cref="RepeatMode.OnDemand"/> or <see cref="RepeatMode.WithoutDemand"/>.
    /// Default value is <see cref="RepeatMode.OnDemand"/>
    /// </summary>
    RepeatMode RepeatMode { get; set; }

    /// <summary>
    /// Changes the number of test repetitions.
    /// Please refer to the <b>Configuration mode section of the User Manual</b> for further information.
    /// </summary>
    int SelectedRepetitions { get; set; }

    /// <summary>
    /// The parent specification.
    /// </summary>
    ITestSpecification TestSpecification { get; }
    /// <summary>
    /// Read-only; steps change through the methods below.
    /// </summary>
    INotificationReadOnlyCollection<ITestStep> TestSteps { get; }
    ObservableCollection<IKey> SelectedKeys { get; }
    /// <summary>
    /// Each key with the steps that use it.
    /// </summary>
    IList<KeyValuePair<IKey, IList<ITestStep>>> UsedTestStepKeys { get; }

    /// <summary>
    /// The new step is returned so the caller can set it up.
    /// </summary>
    ITestStep AddNewTestStep(string displayName);
    void AddAsCopy(ITestStep testStep);
    void MoveTestStep(int oldIndex, int newIndex);
    bool RemoveTestStep(ITestStep testStepToRemove);
    /// <summary>
    /// Internal; it recomputes IsEnabled from the parent tree.
    /// </summary>
    internal void UpdateOwnEnabledState();
}
