using System;
using System.Collections.Generic;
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
/// Represents a test step that executes an external application.
/// </summary>
[DataContract(IsReference = true)]
public sealed class ExecuteAppTestStepType : TestStepTypeBase
{
	#region Fields

	private int? expectedExitCode;
	private string appName;
	private string arguments;

	#endregion

	#region Properties

	/// <summary>
	/// Gets or sets the name of the application.
	/// </summary>
	[DataMember]
	public string AppName
	{
		get => appName;
		set => SetProperty(ref appName, value);
	}

	/// <summary>
	/// Gets or sets the arguments of the application.
	/// </summary>
	[DataMember]
	public string Arguments
	{
		get => arguments;
		set => SetProperty(ref arguments, value);
	}

	/// <summary>
	/// Gets or sets the expected exit code of the application. If the expected exit code is null, the exit code is not evaluated.
	/// </summary>
	[DataMember]
	public int? ExpectedExitCode
	{
		get => expectedExitCode;
		set => SetProperty(ref expectedExitCode, value);
	}

	#endregion

	#region Constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="ExecuteAppTestStepType"/> class.
	/// </summary>
	/// <param name="testStep">The parent test step.</param>
	public ExecuteAppTestStepType([NotNull]ITestStep testStep) : this(null, string.Empty, string.Empty, testStep)
	{
	}

	/// <inheritdoc />
	/// <summary>
	/// Initializes a new instance of the <see cref="ExecuteAppTestStepType"/> class.
	/// </summary>
	/// <param name="expectedExitCode">The expected exit code of the application. If the expected exit code is null, the exit code is not evaluated.</param>
	/// <param name="appName">Name of the application.</param>
	/// <param name="arguments">The arguments.</param>
	/// <param name="testStep">The parent test step.</param>
	public ExecuteAppTestStepType(int? expectedExitCode, string appName, string arguments, [NotNull] ITestStep testStep) : base(testStep)
	{
		ExpectedExitCode = expectedExitCode;
		this.appName = appName;
		this.arguments = arguments;
	}

	#endregion

	#region Methods

	/// <inheritdoc />
	protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		// A blank or whitespace name ends the step as an error before any process is created, so
		// Start is never called with an empty file name.
		if (string.IsNullOrWhiteSpace(AppName))
		{
			progress.Report(new TestExecutionProgress(0, TestExecutionState.Failed, StringLUT.NoAppSelected));
			return;
		}
		// Only a null argument string is rejected; an empty string is valid and starts the app
		// without arguments.
		if (arguments == null)
		{
			progress.Report(new TestExecutionProgress(0, TestExecutionState.Failed, StringLUT.ArgumentsNull));
			return;
		}

		progress.Report(new TestExecutionProgress(0, TestExecutionState.Running, string.Empty));

		// The process is also disposed in the Exited handler; the using declaration disposes it
		// again when the method leaves.
		using var process = new System.Diagnostics.Process();

		process.StartInfo.FileName = AppName;
		process.StartInfo.Arguments = Arguments;
		process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;

		try
		{
			var tcs = new TaskCompletionSource<bool>();
			// Exited is raised only when EnableRaisingEvents is true, and it must be set before
			// Start so that an early exit still completes the task.
			process.EnableRaisingEvents = true;
			process.Exited += (_, _) =>
			{
				// SetResult throws if it is called a second time; the handler relies on Exited
				// firing once per process.
				tcs.SetResult(true);
				process.Dispose();
			};

			process.Start();

			// This wait ignores the cancellation token, so a cancelled run keeps waiting until the
			// external application exits.
			await tcs.Task.ConfigureAwait(false);

			// A null expectation skips the check, so any exit code passes; for example, expected 0
			// and actual 3 reports an error naming both codes.
			if (ExpectedExitCode != null && process.ExitCode != ExpectedExitCode)
			{
				var message = string.Format(System.Globalization.CultureInfo.InvariantCulture, StringLUT.Step_ExecuteApp_Result_String_Format, process.ExitCode, ExpectedExitCode);
				progress.Report(new TestExecutionProgress(1, TestExecutionState.Failed, message));
				return;
			}

			progress.Report(new TestExecutionProgress(1, TestExecutionState.Passed, StringLUT.Success));
		}
		catch (Exception ex) when (ex is System.IO.FileNotFoundException or System.ComponentModel.Win32Exception)
		{
			progress.Report(new TestExecutionProgress(1, TestExecutionState.Failed, ex.Message));
		}
	}

	#endregion

	#region Methods

	/// <inheritdoc />
	public override ITestStepType CreateDeepCopy(ITestStep parent)
	{
		ArgumentNullException.ThrowIfNull(parent);

		// The copy uses the backing fields, which bypasses SetProperty and any change notification
		// on the new instance.
		return new ExecuteAppTestStepType(expectedExitCode, appName, arguments, parent);
	}

	#endregion

	/// <inheritdoc />
	public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
	{
		return propMetadata.Name switch
		{
			nameof(ExpectedExitCode) => ExpectedExitCode?.ToString(System.Threading.Thread.CurrentThread.CurrentCulture),
			nameof(AppName) => AppName,
			nameof(Arguments) => Arguments,
			_ => base.GetPropertyDisplayValue(propMetadata),
		};
	}

	/// <inheritdoc />
	public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(decider);
		ArgumentNullException.ThrowIfNull(exporter);

		cancellationToken.ThrowIfCancellationRequested();

		// A null expected exit code is exported as an empty string, so the report never holds a
		// null value.
		exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(ExpectedExitCode), StringLUT.ExportCaption_EvaluateExitCode, ExpectedExitCode == null ? string.Empty : ExpectedExitCode?.ToString(System.Threading.Thread.CurrentThread.CurrentCulture), cancellationToken);
		exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(AppName), StringLUT.ExportCaption_AppName, AppName, cancellationToken);
		exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(Arguments), StringLUT.ExportCaption_Arguments, Arguments, cancellationToken);
	}

	/// <inheritdoc />
	public override string GetTestStepTypeName() => StringLUT.ExecuteAppStep_DisplayName;
}
