/*
 * Defines a step type that pauses a run until the execution context releases it. It reports a
 * waiting state, awaits the awaiter obtained from the context, then reports a pass. The step holds
 * no settings, so a deep copy needs only the new parent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

/// <summary>
/// Represents a test step that needs user intervention.
/// </summary>
[DataContract(IsReference = true)]
public sealed class ManualTestStepType : TestStepTypeBase
{
	#region Constructor

	/// <inheritdoc />
	public ManualTestStepType([NotNull]ITestStep testStep) : base(testStep)
	{
	}

	#endregion

	#region Methods

	/// <inheritdoc />
	protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		// The awaiter is obtained before the waiting state is reported.
		var awaiter = context.GetAwaiter();
		progress.Report(new TestExecutionProgress(0, TestExecutionState.Waiting, string.Empty));
		// The pass below is reached only after Wait completes; if Wait ends by throwing, for
		// example on cancellation, no pass is reported.
		await awaiter.Wait(cancellationToken).ConfigureAwait(true);
		progress.Report(new TestExecutionProgress(1, TestExecutionState.Passed, StringLUT.Success));
	}

	/// <inheritdoc />
	public override ITestStepType CreateDeepCopy(ITestStep parent)
	{
		// Same null guard as the other step types, written as an explicit check.
		if (parent == null)
		{
			throw new ArgumentNullException(nameof(parent));
		}

		return new ManualTestStepType(parent);
	}
	#endregion

	/// <inheritdoc />
	public override string GetTestStepTypeName() => StringLUT.ManualStep_DisplayName;
}
