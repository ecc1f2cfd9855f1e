/*
 * A test step that waits for WaitTime, measured in TimeUnit, while reporting a countdown. Both
 * settings are serialized as data members. At execution the settings are converted to a TimeSpan,
 * the step sleeps in one-second slices and reports the remaining time after each slice, then
 * sleeps for the leftover fraction and reports Passed. The class also copies itself onto a new
 * parent, formats its values for display using the current culture, and exports them using the
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// IsReference makes DataContractSerializer keep shared references and cycles in the object
    /// graph instead of duplicating objects.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class WaitTestStepType : TestStepTypeBase
    {
        private int waitTime;
        private TimeUnit timeUnit;

        [DataMember]
        public int WaitTime
        {
            get => waitTime;
            set => SetProperty(ref waitTime, value);
        }

        [DataMember]
        public TimeUnit TimeUnit
        {
            get => timeUnit;
            set => SetProperty(ref timeUnit, value);
        }

        /// <summary>
        /// The default of 0 milliseconds makes execution report Passed at once without waiting.
        /// </summary>
        public WaitTestStepType(ITestStep testStep)
            : this(TimeUnit.Milliseconds, 0, testStep)
        {
        }

        public WaitTestStepType(TimeUnit timeUnit, int waitTime, ITestStep testStep)
            : base(testStep)
        {
            // The fields are set directly, which bypasses the SetProperty setters during
            // construction.
            this.timeUnit = timeUnit;
            this.waitTime = waitTime;
        }

        /// <summary>
        /// Progress is 0 and Running for any non-zero span; it becomes 1 and Passed only for
        /// TimeSpan.Zero.
        /// </summary>
        private static TestExecutionProgress GenerateTestExecutionProgress(TimeSpan timeSpan)
        {
            var currentProgress = 0f;
            var currentExecutionState = TestExecutionState.Running;
            if (timeSpan == TimeSpan.Zero)
            {
                currentProgress = 1f;
                currentExecutionState = TestExecutionState.Passed;
            }

            // With the mm\:ss format, hours and fractions are dropped. For example, 2.5 s gives
            // "t-00:02", and 1 h 2 min 5 s gives "t-02:05".
            var currentProgressMessage = "t-" + timeSpan.ToString(@"mm\:ss", Thread.CurrentThread.CurrentCulture);
            return new TestExecutionProgress(currentProgress, currentExecutionState, currentProgressMessage);
        }

        /// <summary>
        /// For a 2.5 s wait the step reports t-00:02, waits, reports t-00:01, waits, and reports
        /// t-00:00 still Running because 0.5 s remains. It then waits 0.5 s and finally reports
        /// Passed.
        /// </summary>
        protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            var oneSecond = TimeSpan.FromSeconds(1);

            var waitTimeSpan = ConversionTools.ConvertTimeUnits(timeUnit, waitTime);
            var testProgress = GenerateTestExecutionProgress(waitTimeSpan);
            progress.Report(testProgress);
            // The loop runs only while a whole second remains, so any leftover fraction is handled
            // by the single delay after the loop.
            while (waitTimeSpan >= oneSecond)
            {
                waitTimeSpan -= oneSecond;
                // On cancellation, Task.Delay throws and the exception leaves the method, so no
                // Passed report is made. ConfigureAwait(false) lets the later reports run off the
                // captured context.
                await Task.Delay(oneSecond, cancellationToken).ConfigureAwait(false);
                testProgress = GenerateTestExecutionProgress(waitTimeSpan);
                progress.Report(testProgress);
            }

            // When the span is exactly zero, this delay completes immediately.
            await Task.Delay(waitTimeSpan, cancellationToken).ConfigureAwait(false);
            progress.Report(GenerateTestExecutionProgress(TimeSpan.Zero));
        }

        /// <summary>
        /// The copy keeps the current TimeUnit and WaitTime but is attached to the given parent.
        /// </summary>
        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            return new WaitTestStepType(TimeUnit, WaitTime, parent);
        }

        /// <inheritdoc />
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            // Display text uses the current culture, while the XML export below uses the invariant
            // culture so exported numbers do not change with locale.
            return propMetadata.Name switch
            {
                nameof(WaitTime) => WaitTime.ToString(Thread.CurrentThread.CurrentCulture),
                nameof(TimeUnit) => TimeUnit.ToString(),
                _ => base.GetPropertyDisplayValue(propMetadata),
            };
        }

        /// <inheritdoc />
        public override void WriteToXml(
            IExportElementDecider decider,
            ICollection<KeyValuePair<string, string>> parameters,
            IExporter exporter,
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);

            // Checking here means a cancelled export writes neither of the two entries.
            cancellationToken.ThrowIfCancellationRequested();

            // Only the raw number and the unit name are exported, as two separate entries, with no
            // conversion to a TimeSpan.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(WaitTime), StringLUT.ExportCaption_WaitingTime, WaitTime.ToString(CultureInfo.InvariantCulture), cancellationToken);
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(TimeUnit), StringLUT.ExportCaption_Unit, TimeUnit.ToString(), cancellationToken);
        }

        /// <inheritdoc />
        public override string GetTestStepTypeName() => StringLUT.Step_WaitStep_DisplayName;
    }
}
