/*
 * Defines a step type that does no work when run: execution at once reports a finished, passed
 * result with the shared success text. The step holds no settings, so a deep copy needs only the
 * new parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

/// <summary>
/// Represents a test step that shows an info message.
/// </summary>
[DataContract(IsReference = true)]
public sealed class InfoTestStepType : TestStepTypeBase
{
	/// <inheritdoc />
	public InfoTestStepType([NotNull]ITestStep testStep) : base(testStep)
	{
	}

	#region Methods

	/// <inheritdoc />
	public override ITestStepType CreateDeepCopy(ITestStep parent)
	{
		// A null parent is rejected with ArgumentNullException, so a copy never exists without an
		// owning step.
		ArgumentNullException.ThrowIfNull(parent);

		return new InfoTestStepType(parent);
	}

	/// <inheritdoc />
	protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		// Progress value 1 marks completion; the step passes unconditionally because there is
		// nothing to check.
		progress.Report(new TestExecutionProgress(1, TestExecutionState.Passed, StringLUT.Success));

		// The work is synchronous, so a completed task is returned instead of declaring the method
		// async.
		return Task.CompletedTask;
	}
	#endregion

	/// <inheritdoc />
	public override string GetTestStepTypeName() => StringLUT.Step_InfoStep_DisplayName;
}
