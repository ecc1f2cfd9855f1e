using System;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

/// <summary>
/// What a test step does; copied into a new parent step.
/// </summary>
public interface ITestStepType : IModelBase, ICompositeDeepCopyable<ITestStepType, ITestStep>, ILockable, IXmlExportable
{
    /// <summary>
    /// The localized name of the step type.
    /// </summary>
    string GetTestStepTypeName();

    /// <summary>
    /// The value of the described property as display text.
    /// </summary>
    string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata);

    IHardwareType? GetReferencedHardwareType();

    /// <summary>
    /// Runs the step; the outcome is reported through <paramref name="progress"/>.
    /// </summary>
    Task ExecuteAsync(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken);
}
