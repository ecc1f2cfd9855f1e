/*
 * A test step type that builds ResultString from DemoString and DoSampleNumber when it runs and
 * reports that text as progress. The step passes only when DoSampleNumber is above 100. All three
 * values are data members, and their setters go through SetProperty. A deep copy takes the two
 * inputs but not the result, so the copy has a null ResultString until it runs.
 * GetPropertyDisplayValue and WriteToXml expose the same three values, with the number formatted
 * in the invariant culture.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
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
    /// The <see cref="TestStepTypeBase"/> implementation for <see cref="DoSampleWithDetailStep"/>: it builds
    /// <see cref="ResultString"/> from its two inputs, which the UI plugin shows as the step's detail result.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class DoSampleWithDetailStep : TestStepTypeBase
    {
        /// <summary>
        /// Backing fields. ExecuteInternal reads doSampleNumber directly for the pass check.
        /// </summary>
        private int doSampleNumber;
        private string? demoString;
        private string? resultString;

        [DataMember]
        public int DoSampleNumber
        {
            get => doSampleNumber;
            set => SetProperty(ref doSampleNumber, value);
        }

        [DataMember]
        public string? DemoString { get => demoString; set => SetProperty(ref demoString, value); }

        /// <summary>
        /// Gets or sets the result written by the last execution.
        /// </summary>
        [DataMember]
        public string? ResultString { get => resultString; set => SetProperty(ref resultString, value); }

        /// <summary>
        /// Used for new steps; the private constructor below is the one used for copies.
        /// </summary>
        public DoSampleWithDetailStep(ITestStep testStep) : base(testStep)
        {
            // Same defaults as DoSampleStep: a new step fails until DoSampleNumber is raised above 100.
            DoSampleNumber = -1;
            DemoString = "demodaten";
        }

        /// <summary>
        /// Copies the inputs for deep copies; the result is not copied, it belongs to an execution.
        /// </summary>
        private DoSampleWithDetailStep(ITestStep testStep, DoSampleWithDetailStep doSampleWithDetailStep) : base(testStep)
        {
            DoSampleNumber = doSampleWithDetailStep.DoSampleNumber;
            DemoString = doSampleWithDetailStep.DemoString;
        }

        protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress>? progress,
                                                CancellationToken cancellationToken)
        {
            // progress is declared nullable but is required here: a null reporter throws
            // ArgumentNullException before any work is done.
            ArgumentNullException.ThrowIfNull(progress);
            // Cancellation is checked only once, before the result is written; after this point
            // the step runs to the end.
            cancellationToken.ThrowIfCancellationRequested();

            // With the defaults, "demodaten" and -1, this gives "demodaten -1". A null DemoString
            // is formatted as an empty string, which gives " -1".
            ResultString = string.Format(CultureInfo.InvariantCulture, "{0} {1}", DemoString, DoSampleNumber);

            // Status reporting, as DoSampleStep
            var state = doSampleNumber > 100 ? Core.Enums.Enums.TestExecutionState.Passed : Core.Enums.Enums.TestExecutionState.Failed;
            // The single report carries the final state and the result text. For example, 100
            // gives Failed and 101 gives Passed.
            progress.Report(new TestExecutionProgress(1f, state, ResultString));

            // All the work is synchronous, so a task that is already completed is returned.
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            // The copy is attached to the given parent step, not to the owner of this step.
            ArgumentNullException.ThrowIfNull(parent);

            return new DoSampleWithDetailStep(parent, this);
        }

        /// <inheritdoc />
        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            // Names not handled below fall through to the base class.
            ArgumentNullException.ThrowIfNull(propMetadata);

            // Names must match the property names used in DoSampleWithDetailStepMetadata.
            return propMetadata.Name switch
            {
                nameof(DoSampleNumber) => DoSampleNumber.ToString(CultureInfo.InvariantCulture),
                nameof(DemoString) => DemoString,
                nameof(ResultString) => ResultString,

                _ => base.GetPropertyDisplayValue(propMetadata)
            };
        }

        /// <inheritdoc />
        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters,
                                        IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);

            cancellationToken.ThrowIfCancellationRequested();

            // Each value is written as a key, a localized caption and a text. The key is the
            // property name, which is the same name GetPropertyDisplayValue switches on.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(DoSampleNumber),
                                                              StringLUT.DoSampleNumber_DisplayName,
                                                              DoSampleNumber.ToString(CultureInfo.InvariantCulture),
                                                              cancellationToken);

            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(DemoString), StringLUT.StuffStrings, DemoString, cancellationToken);

            // ResultString is passed as it is, which is null before the step has run and in a
            // fresh deep copy.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(ResultString), StringLUT.ResultString, ResultString, cancellationToken);
        }

        /// <inheritdoc />
        public override string GetTestStepTypeName()
        {
            return StringLUT.STEP_DoSampleWithDetailStep_DisplayName;
        }
    }
}
