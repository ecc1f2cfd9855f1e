using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

/// <summary>
/// The ordered plan of a run.
/// </summary>
public interface ITestPlan : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty,
    IXmlExportable
{
    /// <summary>
    /// Raised when the plan resets, so views can refresh.
    /// </summary>
    event EventHandler<EventArgs>? ResetTestPlan;
    Version Version { get; }
    /// <summary>
    /// Describes the sequence of test specifications that are to be executed.
    /// ExecuteAsync processes a copy of the original sequence, so the result of this property is not altered by ExecuteAsync.
    /// To alter this sequence's elements, execute ResetExecutions (directly or through Reset).
    /// </summary>
    IReadOnlyList<ITestSpecificationExecution> ExecutableElements { get; }
    /// <summary>
    /// Whether a case or specification loop is running now.
    /// </summary>
    bool TestCaseLoopActive { get;  }
    bool TestSpecificationLoopActive { get; }

    IExportSettings ExportSettings { get; set; }

    void Reset();

    /// <summary>
    /// The awaiter is given to the whole run; progress and the log go through the reporter and the
    /// writer.
    /// </summary>
    Task ExecuteAsync(ITestExecutionContext context, ISignalAwaiter signalAwaiter,
        ITestExecutionWriter testExecutionWriter, ITestProgressReporter progressReporter, CancellationToken cancellationToken);

    /// <summary>
    /// Gathers the hardware of all elements so it can be started before the run.
    /// </summary>
    IEnumerable<IHardwareType> GetReferencedHardwareTypes();

    /// <summary>
    /// Stops current test case loop if it is active.
    /// Changes also loop state to <see cref="TestCaseLoopActive" /> to <see langword="false" />.
    /// </summary>
    void StopCurrentTestCaseLoop();

    /// <summary>
    /// Stops current test specification loop if it is active.
    /// Changes also loop state to <see cref="TestSpecificationLoopActive" /> to <see langword="false" />.
    /// </summary>
    void StopCurrentTestSpecificationLoop();
}
