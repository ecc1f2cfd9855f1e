using System.Collections.ObjectModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

/// <summary>
/// A test step is copied into a new parent test case; what it does is decided by its step type.
/// </summary>
public interface ITestStep : ICompositeDeepCopyable<ITestStep, ITestCase>, ILockable, IModelBase, IXmlExportable
{
    string DisplayName { get; set; }
    string Description { get; set; }
    string ExpectedResultDescription { get; set; }
    string Comment { get; set; }

    /// <summary>
    /// Never null; a new step starts as an info step.
    /// </summary>
    ITestStepType StepTypeObject { get; set; }

    /// <summary>
    /// The parent test case.
    /// </summary>
    ITestCase TestCase { get; }

    /// <summary>
    /// A failed step with this flag stops the whole run.
    /// </summary>
    bool IsAbortOnFailure { get; set; }
    bool IsEnabled { get; set; }
    ObservableCollection<IKey> SelectedKeys { get; }
    bool OpenDetailWindowOnExecution { get; set; }

    /// <summary>
    /// The hardware the step type works with, if any.
    /// </summary>
    IHardwareType? GetReferencedHardwareType();

    /// <summary>
    /// The metadata describing the step type of this step.
    /// </summary>
    ITestStepTypeMetadata GetTestStepTypeMetadata();
}
