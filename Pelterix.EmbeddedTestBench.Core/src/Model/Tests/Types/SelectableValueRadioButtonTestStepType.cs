/*
 * Defines a test step type that lets the operator choose one of several values, shown with a
 * description and an optional image through the execution context. It then reports a result from
 * the first value left selected: Cancelled when there is none, Failed when that value's
 * ExpectedSelection is false, and Passed otherwise. The values, description and image are data
 * members set through SetProperty, and dirty state joins the base flag with each value's flag. A
 * copy duplicates every value but keeps the same description and Bitmap reference. Export writes
 * the description, then the image if one is set, then each value's entries.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// Lets the operator pick one value; the step fails when the picked value is not expected to be
    /// selected, and is cancelled when none is picked.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class SelectableValueRadioButtonTestStepType : TestStepTypeBase
    {
        /// <summary>
        /// The context call in ExecuteInternal is expected to mark the chosen item's IsSelected in
        /// this collection; the result is read from here afterwards.
        /// </summary>
        private ObservableCollection<ISelectableValue> selectableValues;
        private string stepDescription;
        private Bitmap selectedImage;

        [DataMember]
        public ObservableCollection<ISelectableValue> SelectableValues
        {
            get => this.selectableValues;
            set => SetProperty(ref this.selectableValues, value);
        }

        [DataMember]
        public string StepDescription
        {
            get => this.stepDescription;
            set => SetProperty(ref this.stepDescription, value);
        }

        [DataMember]
        public Bitmap SelectedImage
        {
            get => this.selectedImage;
            set => SetProperty(ref this.selectedImage, value);
        }

        /// <summary>
        /// Dirty when the base flag is set or any value is dirty.
        /// </summary>
        public override bool IsDirty => base.IsDirty || this.selectableValues.Any(value => value.IsDirty);

        /// <summary>
        /// Creates a step with no values, the default description text from StringLUT and no image.
        /// </summary>
        public SelectableValueRadioButtonTestStepType(ITestStep testStep)
            : this(Enumerable.Empty<ISelectableValue>(), StringLUT.Step_InteractiveCheckbox_Property_StepDescription_DisplayName, null, testStep)
        {
        }

        public SelectableValueRadioButtonTestStepType(IEnumerable<ISelectableValue> collection, string stepDescription, Bitmap image, ITestStep testStep)
            : base(testStep)
        {
            ArgumentNullException.ThrowIfNull(collection);
            ArgumentNullException.ThrowIfNull(stepDescription);

            // Copies the given sequence into a new collection; the value objects are not copied.
            this.selectableValues = new ObservableCollection<ISelectableValue>(collection);
            this.stepDescription = stepDescription;
            this.selectedImage = image;
        }

        protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // Checked before the choice is shown, so a cancelled run asks nothing.
            cancellationToken.ThrowIfCancellationRequested();
            // The operator's choice is stored in IsSelected of the values.
            context.SelectRadioButtonValues(Name, this.StepDescription, this.SelectedImage, this.SelectableValues, cancellationToken);

            // Only the first selected value in collection order decides, even if several are
            // marked.
            ISelectableValue? selected = this.SelectableValues.FirstOrDefault(value => value.IsSelected);

            // As in the button step, no choice means the operator cancelled.
            progress.Report(selected == null
                ? new TestExecutionProgress(1.0f, TestExecutionState.Cancelled, StringLUT.TestStep_Aborted)
                : selected.ExpectedSelection == false
                    ? new TestExecutionProgress(1.0f, TestExecutionState.Failed, selected.DisplayText)
                    : new TestExecutionProgress(1.0f, TestExecutionState.Passed, StringLUT.Success));
            // The work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }

        protected override void RemoveDirtyStateFromChildElements()
        {
            // Clears each value's flag, which IsDirty reads along with the base flag.
            foreach (var radioButton in this.selectableValues)
            {
                radioButton.RemoveDirtyState();
            }
        }

        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);
            // The values are deep-copied; the description string and the image are shared with the
            // original.
            return new SelectableValueRadioButtonTestStepType(
                this.selectableValues.Select(value => value.CreateDeepCopy()), this.StepDescription, this.SelectedImage, parent);
        }

        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            switch (propMetadata.Name)
            {
                case nameof(this.SelectableValues):
                    // One line per value. A null expectation shows the Failed text, because
                    // GetValueOrDefault gives false.
                    return string.Join(Environment.NewLine, this.SelectableValues.Select(value => $"{value.DisplayText} -> " +
                        (value.ExpectedSelection.GetValueOrDefault() ? StringLUT.TestStep_Export_TextOfBool_Success : StringLUT.TestStep_Export_TextOfBool_Failed)));
                // An image has no text form.
                case nameof(this.SelectedImage):
                    return StringLUT.NoDataAvailable;
                default:
                    // Other properties use the base text.
                    return base.GetPropertyDisplayValue(propMetadata);
            }
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            // The description entry is written first, before any image or value entries.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.StepDescription), StringLUT.ExportCaption_Description, this.StepDescription, cancellationToken);

            if (this.SelectedImage != null)
            {
                // A missing ExportFilePath key gives a default pair with a null Value, so the next
                // line throws. This is needed only when an image is exported.
                var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.Enums.ExportParameterKey.ExportFilePath).Value;
                ArgumentNullException.ThrowIfNull(exportFilePath, nameof(Enums.Enums.ExportParameterKey.ExportFilePath));
                exporter.CreateKeyImageCaptionEntries(nameof(this.SelectedImage), exportFilePath, StringLUT.ExportCaption_Image, this.SelectedImage, cancellationToken);
            }

            foreach (var radioButton in this.SelectableValues)
            {
                // Values write their own entries in collection order.
                radioButton.WriteToXml(decider, parameters, exporter, cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.Step_SelectableRadiobutton_DisplayName;
    }
}
