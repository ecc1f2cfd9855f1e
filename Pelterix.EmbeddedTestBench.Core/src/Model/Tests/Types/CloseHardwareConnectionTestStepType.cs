/*
 * Closes the connections of hardware chosen from the owning project when the step runs, and
 * reports whether every shutdown worked. The step keeps one selection entry per project device. It
 * fills this list when it is built and then follows the project's hardware collection through its
 * CollectionChanged event. Running the step shuts down each selected device on a thread-pool task.
 * A device whose shutdown throws an IOException is recorded as failed, and the rest still run. One
 * progress report at the end carries a per-device summary. The same list also feeds the display
 * text, the export text and deep copies.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    #region Group doc

    /// <summary>
    /// Type for the step that closes the connection of the selected devices
    /// </summary>
    #endregion
    [DataContract(IsReference = true)]
    public sealed class CloseHardwareConnectionTestStepType : TestStepTypeBase
    {
        #region Members

        /// <summary>
        /// Holds one HardwareSelection per project device. Entries are in project order at
        /// construction, and devices added later go at the end.
        /// </summary>
        private ObservableHardwareList hardwareList;

        /// <summary>
        /// The <see cref="ObservableHardwareList"/> which stores the device that should be closed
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
        /// Initializes an instance of <see cref="CloseHardwareConnectionTestStepType"/>
        /// </summary>
        public CloseHardwareConnectionTestStepType([DisallowNull] ITestStep testStep) : base(testStep)
        {
            // The list is taken from the project that owns the parent test step, through its test
            // case and specification. A step not yet attached to a project gets an empty list.
            var initialHardware = testStep.TestCase?.TestSpecification?.TestProject?.Hardwares;
            // The list is created before the null check so a step with no project still gets an
            // empty, non-null list; IsDirty and the other members dereference it without checking.
            hardwareList = new ObservableHardwareList();
            if (initialHardware == null)
            {
                return;
            }

            //Fill the HardwarList
            foreach (var hw in initialHardware)
            {
                AddToList(hw);
            }
            // The subscription is made only after the existing devices are copied in, so none of
            // them is added twice by the handler.
            initialHardware.CollectionChanged += TestProjectHardwareListCollectionChanged;
        }

        /// <summary>
        /// Initializes an instance of <see cref="CloseHardwareConnectionTestStepType"/> for copy
        /// </summary>
        /// <param name="testStep">The <see cref="ITestStep"/> this instance belongs to.</param>
        /// <param name="hardwareList">The <see cref="ObservableHardwareList"/> which determines the value for the <see cref="HardwareSelection"/></param>
        public CloseHardwareConnectionTestStepType([DisallowNull] ITestStep testStep, ObservableHardwareList hardwareList):this(testStep)
        {
            // take over the selection states
            foreach (var t in this.hardwareList.Zip(hardwareList))
            {
                // Selections are copied by position, not by hardware ID, and Zip stops at the
                // shorter list. For example, with 3 source entries and 2 new entries, only the
                // first two flags are copied.
                t.Item1.Selected = t.Item2.Selected;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Function which creates a string of all <see cref="IHardware"/> to close
        /// </summary>
        /// <returns>A string with all <see cref="IHardware"/> which should be closed</returns>
        private string GetHardwareFromList()
        {
            // Builds the text shown for the HardwareList property, one "name -> action" line per
            // device, whether or not it is selected.
            var sb = new StringBuilder();
            string message = "{0} -> {1}" + Environment.NewLine;
            foreach (HardwareSelection tuple in HardwareList)
            {
                _ = sb.AppendFormat(CultureInfo.InvariantCulture, message, tuple.Hardware.DisplayName, tuple.Selected ? StringLUT.CloseConnection : StringLUT.Ignore);
            }
            // TrimEnd drops the trailing newline after the last line; an empty list yields an
            // empty string.
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Add <see cref="IHardware"/> to <see cref="HardwareList"/> with selection state
        /// </summary>
        /// <param name="hardware">The <see cref="IHardware"/> to add</param>
        private void AddToList(IHardware hardware)
        {
            // Every new entry starts unselected, whether it comes from construction or from a
            // device added to the project later.
            hardwareList.Add(new HardwareSelection(false, hardware));
        }

        /// <summary>
        /// Function which tries to close the connection for all listed <see cref="IHardware"/>
        /// </summary>
        /// <param name="progress">Object to report progress</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>Task for async operations</returns>
        private Task CloseHardwareConnections([DisallowNull] IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // The token is also passed to Task.Run. If it is already cancelled before the task
            // starts, the task ends cancelled and no progress is reported at all.
            return Task.Run(() =>
            {
                List<Tuple<string, bool>> shutdownResult = new List<Tuple<string, bool>>();
                bool result = true;
                foreach (var hardware in HardwareList)
                {
                    if (hardware.Selected)
                    {
                        // Cancellation is checked only before each selected device. A cancel
                        // partway through reports Cancelled with an empty message and discards the
                        // results gathered so far.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            progress.Report(new TestExecutionProgress(1f, TestExecutionState.Cancelled, string.Empty));
                            return;
                        }
                        else
                        {
                            try
                            {
                                // Only IOException is caught. Any other exception leaves the task
                                // and reaches the await in ExecuteInternal, and no progress is
                                // reported.
                                hardware.Hardware.HardwareTypeObject.Shutdown();
                                shutdownResult.Add(Tuple.Create(hardware.Hardware.DisplayName, true));
                            }
                            catch (IOException)
                            {
                                shutdownResult.Add(Tuple.Create(hardware.Hardware.DisplayName, false));
                                // A failure marks the whole step as failed, but the loop goes on
                                // to shut down the remaining selected devices.
                                result = false;
                            }
                        }
                    }
                }
                StringBuilder builder = new StringBuilder(string.Empty);
                // Each summary line reads "name - Success" or "name - Failure", formatted with the
                // current thread's culture.
                string pattern = "{0} - {1}{2}";
                foreach (var item in shutdownResult)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        progress.Report(new TestExecutionProgress(1f, TestExecutionState.Cancelled, string.Empty));
                        return;
                    }
                    if (item.Item2)
                    {
                        builder.AppendFormat(Thread.CurrentThread.CurrentCulture, pattern, item.Item1, StringLUT.Success, Environment.NewLine);
                    }
                    else
                    {
                        builder.AppendFormat(Thread.CurrentThread.CurrentCulture, pattern, item.Item1, StringLUT.Failure, Environment.NewLine);
                    }
                }
                // The step passes only when no shutdown threw. With no devices selected, it passes
                // with an empty message.
                if (result)
                {
                    progress.Report(new TestExecutionProgress(1f, TestExecutionState.Passed, builder.ToString()));
                }
                else
                {
                    progress.Report(new TestExecutionProgress(1f, TestExecutionState.Failed, builder.ToString()));
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Function which works with the CollectionChanged Event from the <see cref="IHardwareTestProject"/>
        /// </summary>
        /// <param name="sender">Object that changed the collection</param>
        /// <param name="e">Array of objects that changed</param>
        private void TestProjectHardwareListCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added project devices are appended as unselected entries, and additions are handled
            // before removals.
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
                    // Removed devices are matched by ID rather than by reference, so the entry
                    // that wraps the project's device is found even if the instances differ.
                    HardwareSelection? reducedOldHardware = hardwareList.SingleOrDefault(selection => selection.Hardware.ID == oldHardware.ID);
                    _ = hardwareList.Remove(reducedOldHardware);
                }
            }
        }

        /// <inheritdoc />
        protected override async Task ExecuteInternal(ITestExecutionContext context, [DisallowNull] IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) lets the continuation run on any thread, because nothing after
            // the await needs the caller's context.
            await CloseHardwareConnections(progress, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        protected override void RemoveDirtyStateFromChildElements()
        {
            base.RemoveDirtyStateFromChildElements();
            // The hardware list is cleared along with the base children, because IsDirty also
            // reads the list's own dirty state.
            hardwareList.RemoveDirtyState();
        }

        /// <inheritdoc />
        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);

            // The copy builds its list from the new parent's project and then takes over the
            // selection flags by position.
            return new CloseHardwareConnectionTestStepType(parent, HardwareList);
        }

        /// <inheritdoc />
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            // HardwareList is shown as the per-device text, and every other property falls back to
            // the base formatting.
            if (propMetadata.Name == nameof(HardwareList))
            {
                return GetHardwareFromList();
            }
            else
            {
                return base.GetPropertyDisplayValue(propMetadata);
            }
        }

        /// <inheritdoc />
        public override void WriteToXml([DisallowNull] IExportElementDecider decider, [DisallowNull] ICollection<KeyValuePair<string, string>> parameters, [DisallowNull] IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            // The export lists every device with a ":" separator and True/False texts in the
            // invariant culture. Unlike the display text, the trailing newline is kept.
            string pattern = "{0} : {1}" + Environment.NewLine;
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var hardware in HardwareList)
            {
                _ = stringBuilder.AppendFormat(CultureInfo.InvariantCulture, pattern, hardware.Hardware.DisplayName, hardware.Selected ? StringLUT.TestStep_Export_TextOfBool_True : StringLUT.TestStep_Export_TextOfBool_False);
            }

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(HardwareList),
                                                              StringLUT.ExportCaption_HardwareList,
                                                              stringBuilder.ToString(),
                                                              cancellationToken);
        }

        /// <inheritdoc />
        public override string GetTestStepTypeName()
        {
            // The step type is named by a localized resource string rather than by its class name.
            return StringLUT.Step_CloseHardwareConnection_DisplayName;
        }
        #endregion
    }
}
