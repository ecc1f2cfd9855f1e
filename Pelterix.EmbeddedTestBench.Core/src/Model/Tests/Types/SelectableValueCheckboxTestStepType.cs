/*
 * Defines a test step type that shows the operator a set of tickable values, a description and an
 * optional image through the execution context, then passes or fails by comparing each value's
 * IsSelected with its ExpectedSelection. The three data members are set through SetProperty, and
 * the step counts as dirty when the base flag or any value's own flag is set. A deep copy copies
 * every value through CreateDeepCopy but keeps the same description string and Bitmap reference.
 * Export writes the description, then the image only when one is set (this needs the
 * ExportFilePath parameter), then each value's own entries in collection order.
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
    /// Lets the operator tick any number of values; the step passes when every value with an
    /// expected selection is ticked as expected.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class SelectableValueCheckboxTestStepType : TestStepTypeBase
    {
        /// <summary>
        /// ExecuteInternal reads IsSelected from these same items once the context call returns, so
        /// the result depends on the context writing the ticks into them.
        /// </summary>
        private ObservableCollection<ISelectableValue> checkableValues;
        private string stepDescription;
        private Bitmap selectedImage;

        [DataMember]
        public ObservableCollection<ISelectableValue> CheckableValues
        {
            get => this.checkableValues;
            set => SetProperty(ref this.checkableValues, value);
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
        /// An empty collection adds nothing here, so only the base flag decides.
        /// </summary>
        public override bool IsDirty => base.IsDirty || this.checkableValues.Any(value => value.IsDirty);

        /// <summary>
        /// Creates a step with no values, the localized default description and no image.
        /// </summary>
        public SelectableValueCheckboxTestStepType(ITestStep testStep)
            : this(Enumerable.Empty<ISelectableValue>(), StringLUT.Step_InteractiveCheckbox_Property_StepDescription_DisplayName, null, testStep)
        {
        }

        public SelectableValueCheckboxTestStepType(IEnumerable<ISelectableValue> collection, string stepDescription, Bitmap image, ITestStep testStep)
            : base(testStep)
        {
            ArgumentNullException.ThrowIfNull(collection);
            ArgumentNullException.ThrowIfNull(stepDescription);

            // The sequence is copied into a new collection, so later changes to the caller's
            // sequence do not reach the step; the items themselves are the same objects.
            this.checkableValues = new ObservableCollection<ISelectableValue>(collection);
            this.stepDescription = stepDescription;
            this.selectedImage = image;
        }

        protected override Task ExecuteInternal(ITestExecutionContext context, IProgress<ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // Checked before the operator is asked, so a cancelled run never shows the selection.
            cancellationToken.ThrowIfCancellationRequested();
            // The operator's ticks are stored in IsSelected of each value.
            context.SelectCheckboxValues(Name, this.StepDescription, this.SelectedImage, this.CheckableValues, cancellationToken);

            // Values without an expected selection (null) accept either state.
            var wrongValues = this.CheckableValues
                .Where(value => value.ExpectedSelection.HasValue && value.ExpectedSelection.Value != value.IsSelected)
                .Select(value => value.DisplayText)
                .ToList();

            // Progress is 1.0 in both cases because the step has finished. Example: A expects
            // ticked and is ticked, B expects unticked but is ticked, C has no expectation; only B
            // is wrong, so the result is Failed with SelectionIsFalse followed by B's text on its
            // own line.
            progress.Report(wrongValues.Count == 0
                ? new TestExecutionProgress(1.0f, TestExecutionState.Passed, StringLUT.Success)
                : new TestExecutionProgress(1.0f, TestExecutionState.Failed,
                    StringLUT.Step_InteractiveCheckbox_SelectionIsFalse + Environment.NewLine + string.Join(Environment.NewLine, wrongValues)));
            // All the work above is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        protected override void RemoveDirtyStateFromChildElements()
        {
            // Clears the flags of the values, which IsDirty also reads; without this the step
            // would stay dirty.
            foreach (var checkbox in this.checkableValues)
            {
                checkbox.RemoveDirtyState();
            }
        }

        public override ITestStepType CreateDeepCopy(ITestStep parent)
        {
            ArgumentNullException.ThrowIfNull(parent);
            // Each value is copied, so ticking or editing the copy's values leaves the original
            // unchanged.
            return new SelectableValueCheckboxTestStepType(
                this.checkableValues.Select(value => value.CreateDeepCopy()), this.StepDescription, this.SelectedImage, parent);
        }

        public override string GetPropertyDisplayValue(ITestStepPropertyMetadata propMetadata)
        {
            switch (propMetadata.Name)
            {
                case nameof(this.CheckableValues):
                    // One line per value. A value with no expectation shows as NotSelected,
                    // because GetValueOrDefault turns null into false.
                    return string.Join(Environment.NewLine, this.CheckableValues.Select(value => $"{value.DisplayText} -> " +
                        (value.ExpectedSelection.GetValueOrDefault() ? StringLUT.Step_InteractiveCheckbox_Selected : StringLUT.Step_InteractiveCheckbox_NotSelected)));
                // An image has no text form.
                case nameof(this.SelectedImage):
                    return StringLUT.NoDataAvailable;
                default:
                    // Any other property falls back to the base text.
                    return base.GetPropertyDisplayValue(propMetadata);
            }
        }

        public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            // The description is always exported, and always first.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.StepDescription), StringLUT.ExportCaption_Description, this.StepDescription, cancellationToken);

            if (this.SelectedImage != null)
            {
                // When the key is absent, FirstOrDefault returns a default pair whose Value is
                // null, so the next line throws with the ExportFilePath key as the parameter name.
                // This is checked only when there is an image.
                var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.Enums.ExportParameterKey.ExportFilePath).Value;
                ArgumentNullException.ThrowIfNull(exportFilePath, nameof(Enums.Enums.ExportParameterKey.ExportFilePath));
                exporter.CreateKeyImageCaptionEntries(nameof(this.SelectedImage), exportFilePath, StringLUT.ExportCaption_Image, this.SelectedImage, cancellationToken);
            }

            foreach (var checkbox in this.CheckableValues)
            {
                // Each value writes its own entries after the description and the image.
                checkbox.WriteToXml(decider, parameters, exporter, cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.Step_InteractiveCheckbox_DisplayName;
    }
}
