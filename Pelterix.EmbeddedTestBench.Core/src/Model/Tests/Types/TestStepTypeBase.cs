using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

/// <summary>
/// Base of all test step types: the parent step, locking, and the run through
/// <see cref="ExecuteAsync"/>, which derived types implement in <see cref="ExecuteInternal"/>.
/// </summary>
[DataContract(IsReference = true)]
public abstract class TestStepTypeBase : ModelBase, ITestStepType
{
	private bool isLocked;

	/// <summary>
	/// The parent test step.
	/// </summary>
	[DataMember]
	protected internal ITestStep TestStep { get; private set; }

	/// <summary>
	/// The display name of the parent step, used as title of the dialogs the step shows.
	/// </summary>
	public string Name => TestStep.DisplayName;

	/// <inheritdoc />
	public bool IsLocked
	{
		get => isLocked;
		// Locking is no change of the content, so the dirty state stays as it is.
		private set
		{
			if (value != isLocked)
			{
				isLocked = value;
				InvokePropertyChanged(nameof(IsLocked));
			}
		}
	}

	protected TestStepTypeBase([NotNull] ITestStep testStep)
	{
		TestStep = testStep ?? throw new ArgumentNullException(nameof(testStep));
	}

	/// <inheritdoc />
	public void Lock() => IsLocked = true;

	/// <inheritdoc />
	public void Unlock() => IsLocked = false;

	/// <inheritdoc />
	public abstract ITestStepType CreateDeepCopy(ITestStep parent);

	/// <inheritdoc />
	public async Task ExecuteAsync(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(context);
		ArgumentNullException.ThrowIfNull(progress);

		// Step types that end without a final state (e.g. the multiplexer steps) have passed; a
		// step type that throws (e.g. "no hardware", a bad device reply) has failed with the
		// exception's message.
		var lastReport = new LastReportProgress(progress);
		try
		{
			await ExecuteInternal(context, lastReport, cancellationToken).ConfigureAwait(true);
		}
		catch (Exception exception) when (exception is not OperationCanceledException)
		{
			progress.Report(new TestExecutionProgress(1f, Enums.Enums.TestExecutionState.Failed, exception.Message));
			return;
		}

		if (lastReport.Last is null || lastReport.Last.State is Enums.Enums.TestExecutionState.Pending or Enums.Enums.TestExecutionState.Running or Enums.Enums.TestExecutionState.Waiting)
		{
			progress.Report(new TestExecutionProgress(1f, Enums.Enums.TestExecutionState.Passed, lastReport.Last?.StatusMessage ?? string.Empty));
		}
	}

	/// <summary>
	/// Passes each report on and keeps the last one.
	/// </summary>
	private sealed class LastReportProgress(IProgress<ITestExecutionProgress> progress) : IProgress<ITestExecutionProgress>
	{
		public ITestExecutionProgress? Last { get; private set; }

		public void Report(ITestExecutionProgress value)
		{
			Last = value;
			progress.Report(value);
		}
	}

	/// <summary>
	/// Runs the step and reports its outcome (state, result text and progress from 0 to 1) through
	/// <paramref name="progress"/>.
	/// </summary>
	protected abstract Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken);

	/// <summary>
	/// The value of the named property as text; empty if the property is missing or null.
	/// </summary>
	public virtual string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
	{
		ArgumentNullException.ThrowIfNull(propMetadata);

		return GetType().GetProperty(propMetadata.Name)?.GetValue(this)?.ToString() ?? string.Empty;
	}

	/// <summary>
	/// Writes the step type's own parameters; step types without parameters write nothing.
	/// </summary>
	public virtual void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
	}

	/// <inheritdoc />
	public abstract string GetTestStepTypeName();

	/// <summary>
	/// The hardware the step works with; none by default.
	/// </summary>
	public virtual IHardwareType? GetReferencedHardwareType() => null;
}
