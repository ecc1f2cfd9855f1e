/*
 * Defines a step type that opens connections to chosen hardware of the owning test project. Each
 * step keeps its own list that pairs every project hardware item with a selected flag. The list
 * copies the project's hardware at construction and then follows that collection's change events.
 * Running the step calls Initialize on each selected item on a worker task, records success or
 * failure per device, and reports a per-device summary that passes only if no IOException
 * occurred. The same list also supplies the display text and the export entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

/// <summary>
/// Represents a test step that opens a hardware connection.
/// </summary>
[DataContract(IsReference = true)]
public sealed class OpenHardwareConnectionTestStepType : TestStepTypeBase
{
	#region Fields

	/// <summary>
	/// Owned by this instance; entries start unselected and are added or removed as the project
	/// collection changes.
	/// </summary>
	private ObservableHardwareList hardwareList;

	#endregion

	#region Properties

	/// <summary>
	/// Gets the hardware list.
	/// </summary>
	[DataMember(EmitDefaultValue = false)]
	public ObservableHardwareList HardwareList
	{
		get => hardwareList;
		set => SetProperty(ref hardwareList, value);
	}

	/// <inheritdoc />
	public override bool IsDirty => HardwareList.IsDirty || base.IsDirty;
	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="OpenHardwareConnectionTestStepType"/> class.
	/// </summary>
	/// <param name="testStep">The parent test step.</param>
	public OpenHardwareConnectionTestStepType([NotNull]ITestStep testStep) : base(testStep)
	{
		// Null-conditional access can give null here when the step is not yet attached to a
		// project; the list then stays empty.
		var projectHardwares = testStep.TestCase?.TestSpecification?.TestProject?.Hardwares;

		// The list is created before the null check, so HardwareList is never null after
		// construction; IsDirty and the export read it without a check.
		hardwareList = new ObservableHardwareList();
		if (projectHardwares == null)
		{
			return;
		}

		foreach (var hardware in projectHardwares)
		{
			AddToList(hardware);
		}

		// Subscribing keeps this list in step with later additions and removals in the project's
		// hardware collection.
		projectHardwares.CollectionChanged += TestProjectHardwareListCollectionChanged;
	}

	/// <inheritdoc />
	/// <summary>
	/// Initializes a new instance of the <see cref="OpenHardwareConnectionTestStepType"/> class.
	/// </summary>
	/// <param name="testStep">The parent test step.</param>
	/// <param name="hardwareList">The hardware list.</param>
	public OpenHardwareConnectionTestStepType([NotNull]ITestStep testStep, [NotNull]ObservableHardwareList hardwareList) : this (testStep)
	{
		// Selections are copied by position: Zip pairs entries in order and stops at the shorter
		// list. The flags line up only when both lists hold the same hardware in the same order;
		// any extra entries stay unselected.
		foreach (var (selection, sourceSelection) in this.hardwareList.Zip(hardwareList))
		{
			selection.Selected = sourceSelection.Selected;
		}
	}

	#endregion

	#region Methods

	private string GetHardwareFromList()
	{
		var stringBuilder = new StringBuilder();
		// Doubled braces leave the literal {0} and {1} placeholders in the format string.
		string rowFormat = $"{{0}} -> {{1}}{Environment.NewLine}";
		foreach (var hardwareSelection in HardwareList)
		{
			stringBuilder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, rowFormat, hardwareSelection.Hardware.DisplayName, hardwareSelection.Selected ? StringLUT.OpenConnection : StringLUT.Ignore);
		}

		// TrimEnd drops the newline after the last row; an empty list gives an empty string.
		return stringBuilder.ToString().TrimEnd();
	}

	private void AddToList(IHardware hardware)
	{
		hardwareList.Add(new HardwareSelection(false, hardware));
	}

	private Task OpenHardwareConnections(IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		// Runs on the thread pool so blocking Initialize calls do not hold up the caller. The
		// token given to Task.Run only stops the task from starting; the checks inside handle
		// cancellation during the loop.
		return Task.Run(() =>
		{
			var resultTuples = new List<Tuple<string, bool>>();
			// Stays true unless a selected device throws IOException; with nothing selected, the
			// step passes with an empty summary.
			bool all = true;
			foreach (var hardwareSelection in HardwareList)
			{
				if (hardwareSelection.Selected)
				{
					// Cancellation is checked before each selected device. Devices already
					// initialized are not closed, and Cancelled is reported in place of a summary.
					if (cancellationToken.IsCancellationRequested)
					{
						progress.Report(new TestExecutionProgress(1, TestExecutionState.Cancelled, string.Empty));
						return;
					}

					try
					{
						hardwareSelection.Hardware.HardwareTypeObject.Initialize();
						resultTuples.Add(Tuple.Create(hardwareSelection.Hardware.DisplayName, true));
					}
					catch (IOException)
					{
						// Only IOException counts as a failed connection; any other exception
						// faults the task instead of producing a result row.
						resultTuples.Add(Tuple.Create(hardwareSelection.Hardware.DisplayName, false));
						all = false;
					}
				}
			}

			var sb = new StringBuilder(string.Empty);
			var rowFormat = $"{{0}} - {{1}}{Environment.NewLine}";
			foreach (var result in resultTuples)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					progress.Report(new TestExecutionProgress(1, TestExecutionState.Cancelled, string.Empty));
					return;
				}

				if (result.Item2)
				{
					sb.AppendFormat(System.Threading.Thread.CurrentThread.CurrentCulture, rowFormat, result.Item1, StringLUT.Success);
				}
				else
				{
					sb.AppendFormat(System.Threading.Thread.CurrentThread.CurrentCulture, rowFormat, result.Item1, StringLUT.Failure);
				}
			}

			// Each row reads "name - Success" or "name - Failure", formatted with the current
			// culture.
			if (all)
			{
				progress.Report(new TestExecutionProgress(1, TestExecutionState.Passed, sb.ToString()));
			}
			else
			{
				progress.Report(new TestExecutionProgress(1, TestExecutionState.Failed, sb.ToString()));
			}
		}, cancellationToken);
	}

	private void TestProjectHardwareListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.NewItems != null)
		{
			foreach (var newHardware in e.NewItems.Cast<IHardware>())
			{
				AddToList(newHardware);
			}
		}

		if (e.OldItems != null)
		{
			foreach (var oldHardware in e.OldItems.Cast<IHardware>())
			{
				// Matches by ID rather than by reference. SingleOrDefault throws if two entries
				// share the ID and yields null when none matches.
				var hardwareSelection = hardwareList.SingleOrDefault(selection => selection.Hardware.ID == oldHardware.ID);
				hardwareList.Remove(hardwareSelection);
			}
		}
	}

	/// <inheritdoc />
	protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
	{
		await OpenHardwareConnections(progress, cancellationToken).ConfigureAwait(false);
	}

	/// <inheritdoc />
	protected override void RemoveDirtyStateFromChildElements()
	{
		base.RemoveDirtyStateFromChildElements();
		hardwareList.RemoveDirtyState();
	}

	/// <inheritdoc />
	public override ITestStepType CreateDeepCopy(ITestStep parent)
	{
		if (parent == null)
		{
			throw new ArgumentNullException("parent");
		}

		// Passes the current list so the new instance copies the selected flags onto the list it
		// builds from the parent's project.
		return new OpenHardwareConnectionTestStepType(parent, HardwareList);
	}
	#endregion

	/// <inheritdoc />
	public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
	{
		if (propMetadata.Name == nameof(HardwareList))
		{
			return GetHardwareFromList();
		}

		return base.GetPropertyDisplayValue(propMetadata);
	}

	/// <inheritdoc />
	public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
	{
		ArgumentNullException.ThrowIfNull(decider);
		ArgumentNullException.ThrowIfNull(exporter);

		cancellationToken.ThrowIfCancellationRequested();

		var sb = new StringBuilder();
		string rowFormat = $"{{0}} : {{1}}{Environment.NewLine}";
		foreach (var hardwareSelection in HardwareList)
		{
			// The export uses the invariant culture and a ':' separator, unlike the '->' display
			// text and the run summary.
			sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, rowFormat, hardwareSelection.Hardware.DisplayName, hardwareSelection.Selected ? StringLUT.TestStep_Export_TextOfBool_True : StringLUT.TestStep_Export_TextOfBool_False);
		}

		exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(HardwareList), StringLUT.ExportCaption_HardwareList, sb.ToString(), cancellationToken);
	}

	/// <inheritdoc />
	public override string GetTestStepTypeName() => StringLUT.Step_OpenHardwareConnection_DisplayName;
}
