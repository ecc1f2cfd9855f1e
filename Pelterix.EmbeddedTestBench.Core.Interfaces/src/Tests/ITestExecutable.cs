/*
 * Common contract for anything that runs as part of a test plan. It exposes an execution state, an
 * actual-result text and a float progress value, and it can be reset. It runs asynchronously with
 * an execution context, a writer for the before and after calls, a progress reporter and a
 * cancellation token. GetReferencedHardwareTypes lists the hardware types it refers to.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestExecutable : IModelBase, INotifyPropertyChanged, INotifyPropertyChanging, IUniqueIdentifier, ICanBeDirty,  
    IXmlExportable
{
    TestExecutionState State { get; }
    string ActualResult { get; }
    float Progress { get; }

    void Reset();

    Task ExecuteAsync(ITestExecutionContext context, ITestExecutionWriter testExecutionWriter,
        ITestProgressReporter progressReporter, CancellationToken cancellationToken);

    IEnumerable<IHardwareType> GetReferencedHardwareTypes();
}
