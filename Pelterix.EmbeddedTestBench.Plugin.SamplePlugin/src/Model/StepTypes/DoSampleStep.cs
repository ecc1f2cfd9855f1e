/*
 * Defines a test step that, when run, waits half a second, writes a fixed text to a selected
 * sample hardware object and then reports pass or fail depending on whether its configured number
 * exceeds 100. Its three settings (hardware, number, text) are serialized as data members.
 * GetPropertyDisplayValue lists them for display, and WriteToXml exports them under the same
 * property names that DoSampleStepMetadata declares. CreateDeepCopy uses a private constructor to
 * carry the settings over to a step with a new parent.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes
{
    /// <summary>
    /// The <see cref="TestStepTypeBase"/> implementation for <see cref="DoSampleStep"/>. This class should implement all logic of the step.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class DoSampleStep : TestStepTypeBase
    {
        /// <summary>
        /// Backing fields for the serialized properties. Each property setter goes through the base
        /// class SetProperty rather than assigning the field directly.
        /// </summary>
        private ISampleHardwareType? sampleHardware;
        private int doNumber;
        private string? demoString;

        [DataMember]
        public ISampleHardwareType? SampleHardware
        {
            get => sampleHardware;
            set => SetProperty(ref sampleHardware, value);
        }

        [DataMember]
        public int DoNumber
        {
            get => doNumber;
            set => SetProperty(ref doNumber, value);
        }

        [DataMember]
        public string? DemoString { get => demoString; set => SetProperty(ref demoString, value); }

        public override bool IsDirty => base.IsDirty;

        /// <summary>
        /// New steps start with DoNumber at -1. That value is not above 100, so a step left
        /// unchanged reports Failed when executed.
        /// </summary>
        public DoSampleStep(ITestStep testStep) : base(testStep)
        {
            DoNumber = -1;
            DemoString = "demodaten";
        }

        /// <summary>
        /// This ctor passes instance references down to base ctor for deep copies and copies the instance properties.
        /// </summary>
        private DoSampleStep(ITestStep testStep, DoSampleStep doSampleStep) : base(testStep)
        {
            // The hardware reference is assigned, not cloned, so the original step and its copy
            // point to the same hardware object.
            SampleHardware = doSampleStep.SampleHardware;
            DoNumber = doSampleStep.DoNumber;
            DemoString = doSampleStep.demoString;
        }

        /// <inheritdoc />
        protected override void RemoveDirtyStateFromChildElements()
        {
            base.RemoveDirtyStateFromChildElements();
        }

        protected override async Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress>? progress,
                                                            CancellationToken cancellationToken)
        {
            // Checks run in a fixed order. A null progress throws ArgumentNullException first,
            // then missing hardware throws InvalidOperationException with a localized message, and
            // only after both does the work start.
            ArgumentNullException.ThrowIfNull(progress);

            if (SampleHardware is null)
            {
                throw new InvalidOperationException(StringLUT.EXEC_NoHardware);
            }

            // If cancellation is requested during the delay, the awaited task throws, and neither
            // the hardware write nor any status report happens.
            await doWork(cancellationToken).ConfigureAwait(false);

            // Status reporting
            if (doNumber > 100)
            {
                // Worked example: DoNumber 101 reports Passed, while 100 or the default -1 reports
                // Failed. Both reports use a progress value of 1f and carry DemoString as their
                // text.
                progress.Report(new TestExecutionProgress(1f, Core.Enums.Enums.TestExecutionState.Passed, demoString));
            }
            else
            {
                progress.Report(new TestExecutionProgress(1f, Core.Enums.Enums.TestExecutionState.Failed, demoString));
            }
        }

        private async Task doWork(CancellationToken cancellationToken)
        {
            // Waits 500 ms while observing the token, then writes to the hardware.
            await Task.Delay(500, cancellationToken).ConfigureAwait(false);

            SampleHardware.WriteData("Writing Test Data");
        }

        /// <inheritdoc />
        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);

            // The parent is null-checked above, then the private constructor copies hardware,
            // number and text into the new step.
            return new DoSampleStep(parent, this);
        }

        /// <inheritdoc />
        public override IHardwareType? GetReferencedHardwareType()
        {
            // Returns the raw field, which is null when no hardware has been chosen.
            return sampleHardware;
        }

        /// <inheritdoc />
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            ArgumentNullException.ThrowIfNull(propMetadata);

            // The names matched here are the ones DoSampleStepMetadata.Properties declares via
            // nameof, and any other name falls through to the base implementation. A missing
            // hardware or container yields null. DoNumber uses the invariant culture, so -1 always
            // becomes "-1" whatever the user's locale.
            return propMetadata.Name switch
            {
                nameof(SampleHardware) => SampleHardware?.HardwareContainer?.DisplayName,
                nameof(DemoString) => DemoString,
                nameof(DoNumber) => DoNumber.ToString(CultureInfo.InvariantCulture),

                _ => base.GetPropertyDisplayValue(propMetadata)
            };
        }

        /// <inheritdoc />
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters,
                                                IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);

            // Cancellation is checked once before anything is written, and each exporter call also
            // receives the token.
            cancellationToken.ThrowIfCancellationRequested();

            // Writes three entries in a fixed order: hardware, number, text. Each is keyed by
            // property name with a localized caption, and the hardware value is null when none is
            // selected.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(SampleHardware),
                                                              StringLUT.Hardware,
                                                              SampleHardware?.HardwareContainer?.DisplayName,
                                                              cancellationToken);

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(DoNumber),
                                                              StringLUT.DoSampleNumber_DisplayName,
                                                              DoNumber.ToString(CultureInfo.InvariantCulture),
                                                              cancellationToken);

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(DemoString), StringLUT.StuffStrings, DemoString, cancellationToken);
        }

        /// <inheritdoc />
        public override string GetTestStepTypeName()
        {
            return StringLUT.STEP_DoSampleStep_DisplayName;
        }
    }
}
