/*
 * Models an interactive test step that shows a description, an optional image and a set of
 * selectable values through the execution context, then grades the user's choice. The first
 * selected value decides the outcome: no selection gives Cancelled, a value whose expected
 * selection is false gives Failed, and anything else gives Passed. The constructors and the
 * post-deserialization hook subscribe to collection and item changes, so edits mark the step dirty
 * or re-raise IsDirty. Display text, deep copying and XML export use the description, the image
 * and the values together. Export needs a file-path parameter only when an image is set.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Extensions;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Interfaces = Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// Class for <see cref="Enums.Enums.TestStepTypeKind.SelectableValueButton"/>
    /// </summary>
    [TestStepType("{867714a0-9a2f-4095-ac18-f84065a7c102}", 
        DisplayNameResourceType = typeof(StringLUT), 
        DisplayNameResourceKey = nameof(StringLUT.Step_SelectableButton_DisplayName),
        DescriptionResourceKey = nameof(StringLUT.Step_SelectableButton_Description),
        ResultDetailsEditor = "{629e9413-2df8-4b73-aec6-d59332fcf97d}")]
    [DataContract(IsReference = true)]
    public sealed class SelectableValueButtonTestStepType : TestStepTypeBase
    {
        /// <summary>
        /// Values offered to the user; after execution, the first one with IsSelected true is the
        /// one that gets graded.
        /// </summary>
        private ObservableCollection<ISelectableValue> selectableValueCollection;
        /// <summary>
        /// Never null after construction, because the constructor rejects a null description.
        /// </summary>
        private string stepDescription;
        /// <summary>
        /// May be null; null means no image is passed along, and export skips the image entry.
        /// </summary>
        private Bitmap selectedImage;

        [DataMember]
        public ObservableCollection<ISelectableValue> SelectableValues
        {
            get { return this.selectableValueCollection; }
            set
            {
                SetProperty(ref this.selectableValueCollection, value);
            }
        }

        [DataMember]
        public string StepDescription
        {
            get { return this.stepDescription; }
            set
            {
                SetProperty(ref this.stepDescription, value);
            }
        }

        [DataMember]
        public Bitmap SelectedImage
        {
            get { return this.selectedImage; }
            // The setter is marked Windows-only, so the platform-compatibility analyzer flags
            // calls to it from code that may run elsewhere; the getter carries no such mark.
            [SupportedOSPlatform("windows")]
            set
            {
                SetProperty(ref this.selectedImage, value);
            }
        }
        /// <summary>
        /// The step is dirty when its base state is dirty or when any value is;
        /// SelectableValuePropertyChanged re-raises this notification when a value's flag changes.
        /// </summary>
        public override bool IsDirty => base.IsDirty || this.selectableValueCollection.Any(value => value.IsDirty);

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableValueButtonTestStepType"/> class with no values.
        /// </summary>
        /// <param name="testStep">Parent operation</param>
        [RequiresUnreferencedCode("Needed in the test-step-type meta-data instances that create this instance through reflection.")]
        public SelectableValueButtonTestStepType(Interfaces.Tests.Steps.ITestStep testStep)
            : this(Enumerable.Empty<ISelectableValue>(), StringLUT.Step_InteractiveCheckbox_Property_StepDescription_DisplayName, null, testStep)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableValueButtonTestStepType"/> class.
        /// </summary>
        /// <param name="collection">List of selectable values</param>
        /// <param name="stepDescription">User readable description of the Step</param>
        /// <param name="image">image to be shown</param>
        /// <param name="testStep">Parent operation</param>
        public SelectableValueButtonTestStepType(IEnumerable<ISelectableValue> collection, string stepDescription, Bitmap image, Interfaces.Tests.Steps.ITestStep testStep)
            : base(testStep)
        {
            // The values and the description must not be null. The image may be null, which is
            // what the single-argument constructor passes, and an empty sequence gives a step with
            // nothing to select.
            ArgumentNullException.ThrowIfNull(collection);
            ArgumentNullException.ThrowIfNull(stepDescription);

            this.stepDescription = stepDescription;
            // The source sequence is enumerated once and copied into a new observable collection
            // before any handlers are attached.
            this.selectableValueCollection = new ObservableCollection<ISelectableValue>(collection);
            this.selectedImage = image;
            // Existing items are hooked one by one, because the collection event only reports
            // changes made after it is subscribed.
            foreach (var item in this.selectableValueCollection)
            {
                item.PropertyChanged += this.SelectableValuePropertyChanged;
            }
            this.selectableValueCollection.CollectionChanged += this.SelectableValueCollectionChanged;
        }

        /// <summary>
        /// EventHandler for the <see cref="selectableValueCollection"/> CollectionChanged-Event. 
        /// Attach / Remove listener for <see cref="ISelectableValue.PropertyChanged"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectableValueCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed values are unhooked so they stop forwarding IsDirty to this step.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= this.SelectableValuePropertyChanged;
                }
            }

            // Added values, including the new item of a replace, start forwarding their IsDirty
            // changes.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += this.SelectableValuePropertyChanged;
                }
            }

            // Any structural change to the collection marks the step dirty by itself.
            this.SetDirty();
        }

        /// <summary>
        /// EventHandler for new added <see cref="ISelectableValue"/>. Check if sender is <see cref="ISelectableValue"/> type, 
        /// compare the propertyName to "IsDirty" and invoke the PropertyChanged event for <see cref="IsDirty"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectableValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a value's IsDirty change is forwarded, compared ignoring case; all other
            // property changes on values are ignored.
            if (sender is ISelectableValue &&
             string.Equals(e.PropertyName, nameof(IsDirty), StringComparison.OrdinalIgnoreCase))
            {
                InvokePropertyChanged(nameof(IsDirty));
            }
        }

        /// <inheritdoc/>
        protected override Task ExecuteInternal(Interfaces.Tests.ITestExecutionContext context,
            IProgress<Interfaces.Tests.ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The context receives the live collection, and the grading below reads IsSelected
            // from these same instances once the call returns. The outcome therefore depends on
            // the selection as it stands on them at that point.
            context.SelectButtonValues(Name, this.StepDescription, this.SelectedImage, this.SelectableValues, cancellationToken);

            // Passed is the default; only the two branches below change it.
            Enums.Enums.TestExecutionState executionState = Enums.Enums.TestExecutionState.Passed;
            StringBuilder stringBuilder = new StringBuilder();
            // Only the first selected value is graded, and any further selected values are not
            // examined.
            ISelectableValue? selectedValue = this.SelectableValues.FirstOrDefault(o=> o.IsSelected == true);

            // No selection, including the case of an empty collection, is treated as an abort and
            // reports Cancelled.
            if (selectedValue == null)
            {
                executionState = Enums.Enums.TestExecutionState.Cancelled;
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringLUT.TestStep_Aborted.Format());
             }
            else if (selectedValue.IsSelected && selectedValue.ExpectedSelection == false)
            {
                // ExpectedSelection is nullable, so only an explicit false fails, with the chosen
                // value's own display text as the message. A true or unset expectation falls
                // through to Passed.
                executionState = Enums.Enums.TestExecutionState.Failed;
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, selectedValue.DisplayText.Format());
            }
            else
            {
                // The selected value's expectation is true or unset, so the step passes with the
                // success text.
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringLUT.Success.Format());
            }

            // Progress is always reported as complete (1.0), whatever the outcome.
            progress.Report(new TestExecutionProgress(1.0f, executionState, stringBuilder.ToString()));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override void RemoveDirtyStateFromChildElements()
        {
            // Clears each value's dirty flag so that the combined IsDirty can return false again.
            foreach (var checkbox in this.selectableValueCollection)
            {
                checkbox.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Builds one line per value in the form "text -&gt; expectation", in collection order. A
        /// true ExpectedSelection maps to the localized success word, and false or null map to the
        /// failed word. For example, a value Yes that is expected true gives "Yes -&gt; " followed
        /// by the success text.
        /// </summary>
        private string GetSelectableValues()
        {
            StringBuilder stringBuilder = new StringBuilder();

            string continousValueFormat = $"{{0}} -> {{1}}{Environment.NewLine}";

            foreach (var element in this.SelectableValues)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, continousValueFormat, 
                    element.DisplayText, 
                    element.ExpectedSelection.GetValueOrDefault() ? StringLUT.TestStep_Export_TextOfBool_Success : StringLUT.TestStep_Export_TextOfBool_Failed);
            }
            // TrimEnd removes the trailing newline, so an empty collection gives an empty string.
            return stringBuilder.ToString().TrimEnd();
        }

        [OnDeserialized]
        [RequiresUnreferencedCode("Needed for the DataContractSerializer to set up the collection changed event handler.")]
        private void OnDeserialized(StreamingContext context)
        {
            // Deserialization skips the constructors, so the collection and value handlers are
            // attached again here.
            this.selectableValueCollection.CollectionChanged += this.SelectableValueCollectionChanged!;
            foreach (var item in this.selectableValueCollection)
            {
                item.PropertyChanged += this.SelectableValuePropertyChanged;
            }
        }

        /// <inheritdoc/>
        public override Interfaces.Tests.Types.ITestStepType CreateDeepCopy(Interfaces.Tests.Steps.ITestStep parent)
        {
            // The values are deep-copied, while the description string and the same Bitmap
            // instance are passed to the new step unchanged.
            ArgumentNullException.ThrowIfNull(parent);
            return new SelectableValueButtonTestStepType(
                this.selectableValueCollection.Select(value => value.CreateDeepCopy()), 
                this.StepDescription, this.SelectedImage, parent);
        }

        /// <inheritdoc/>
        public override string GetPropertyDisplayValue(Interfaces.Tests.Steps.ITestStepPropertyMetadata propMetadata)
        {
            string propertyValue;
            // The image has no text form, so its display value is the localized no-data text.
            // Names not listed here fall back to the base type.
            switch (propMetadata.Name)
            {
                case nameof(this.StepDescription):
                    propertyValue = this.StepDescription;
                    break;
                case nameof(this.SelectableValues):
                    propertyValue = this.GetSelectableValues();
                    break;
                case nameof(this.SelectedImage):
                    propertyValue = StringLUT.NoDataAvailable;
                    break;
                default:
                    propertyValue = base.GetPropertyDisplayValue(propMetadata);
                    break;
            }

            return propertyValue;
        }

        /// <inheritdoc/>
        public override void WriteToXml(IExportElementDecider decider,
            ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            cancellationToken.ThrowIfCancellationRequested();

            // The description is exported first, then the optional image, then each value.
            exporter.CreateStepPropertyKeyValueCaptionEntries(nameof(this.StepDescription), StringLUT.ExportCaption_Description, this.StepDescription, cancellationToken);

            if (this.SelectedImage != null)
            {
                // If the ExportFilePath key is missing, FirstOrDefault yields a default pair with
                // a null Value, and the next line turns that into an ArgumentNullException named
                // after the key.
                var exportFilePath = parameters.FirstOrDefault(x => x.Key == Enums.Enums.ExportParameterKey.ExportFilePath).Value;
                ArgumentNullException.ThrowIfNull(exportFilePath, nameof(Enums.Enums.ExportParameterKey.ExportFilePath));
                exporter.CreateKeyImageCaptionEntries(nameof(this.SelectedImage), exportFilePath, StringLUT.ExportCaption_Image, this.SelectedImage, cancellationToken);
            }

            // Each value writes its own entries in collection order, using the same decider,
            // parameters and exporter.
            foreach (var checkbox in this.SelectableValues)
            {
                checkbox.WriteToXml(decider, parameters, exporter, cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.Step_SelectableButton_DisplayName;
    }
}
