/*
 * Models a test step that asks for a list of requestable values through the execution context and
 * then reports success. The step owns an observable collection of values. The constructors and the
 * post-deserialization hook subscribe to the collection's change event and to each value's
 * property changes, so adding, removing or editing a value marks the step dirty or re-raises its
 * IsDirty notification. Execution, deep copying, display text and XML export all walk the same
 * collection and hand per-value work to each value. The display text uses one of four line
 * layouts, depending on which bounds an integer or double value enables.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Extensions;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Model.RequestableValues;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Interfaces = Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// Class for <see cref="Enums.Enums.TestStepTypeKind.RequestValues"/>
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class RequestValuesTestStepType : TestStepTypeBase
    {
        /// <summary>
        /// Holds the values in step order; both its change event and each item's PropertyChanged
        /// are hooked to this instance.
        /// </summary>
        private ObservableCollection<IRequestableValue> requestableValueCollection;

        [DataMember]
        public ObservableCollection<IRequestableValue> RequestableValues
        {
            get { return requestableValueCollection; }
            set
            {
                SetProperty(ref requestableValueCollection, value);
            }
        }

        /// <summary>
        /// The step is dirty when its base state is dirty or when any single value is; with an
        /// empty collection only the base state counts. RequestValuePropertyChanged raises this
        /// property's notification when a value's flag changes.
        /// </summary>
        public override bool IsDirty => base.IsDirty || requestableValueCollection.Any(value => value.IsDirty);

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestValuesTestStepType"/> class with no values.
        /// </summary>
        /// <param name="testStep">Parent operation</param>
        [RequiresUnreferencedCode("Needed in the test-step-type meta-data instances that create this instance through reflection.")]
        public RequestValuesTestStepType(Interfaces.Tests.Steps.ITestStep testStep)
            : this(Enumerable.Empty<IRequestableValue>(), testStep)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestValuesTestStepType"/> class.
        /// </summary>
        /// <param name="collection">List of requested values</param>
        /// <param name="testStep">Parent operation</param>
        public RequestValuesTestStepType(IEnumerable<IRequestableValue> collection,
            Interfaces.Tests.Steps.ITestStep testStep)
            : base(testStep)
        {
            // Null is rejected up front. An empty sequence is accepted and gives a step with no
            // values, which is what the single-argument constructor passes.
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // The items are copied into a new collection, so a lazy Select such as the one from
            // CreateDeepCopy is enumerated here once.
            this.requestableValueCollection = new ObservableCollection<IRequestableValue>(collection);
            // Items already present are hooked one by one, because CollectionChanged only reports
            // additions and removals made after it is subscribed.
            foreach (var item in this.requestableValueCollection)
            {
                item.PropertyChanged += this.RequestValuePropertyChanged;
            }
            this.requestableValueCollection.CollectionChanged += this.RequestValueCollectionChanged;
        }

        /// <summary>
        /// EventHandler for the <see cref="requestableValueCollection"/> CollectionChanged-Event. 
        /// Attach / Remove listener for <see cref="IRequestableValue.PropertyChanged"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestValueCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items are unhooked so that a value taken out of the step stops re-raising
            // IsDirty on it.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= this.RequestValuePropertyChanged;
                }
            }

            // Added items, including the new item of a replace, are hooked so their later IsDirty
            // changes reach this step.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += this.RequestValuePropertyChanged;
                }
            }

            // Any add, remove, move or replace counts as a change to the step itself, so the step
            // is marked dirty whatever the items' own state.
            this.SetDirty();
        }

        /// <summary>
        /// EventHandler for new added <see cref="IRequestableValue"/>. Check if sender is <see cref="IRequestableValue" /> type, 
        /// compare the propertyName to "IsDirty" and invoke the PropertyChanged event for <see cref="IsDirty"/>.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsDirty changes from a requestable value are forwarded, and the name comparison
            // ignores case. Every other property change is ignored.
            if (sender is IRequestableValue &&
             string.Equals(e.PropertyName, nameof(IsDirty), StringComparison.OrdinalIgnoreCase))
            {
                InvokePropertyChanged(nameof(IsDirty));
            }
        }

        /// <inheritdoc/>
        protected override Task ExecuteInternal(Interfaces.Tests.ITestExecutionContext context,
            IProgress<Interfaces.Tests.ITestExecutionProgress> progress, CancellationToken cancellationToken)
        {
            // Cancellation is checked once before the request; after that the token is only passed
            // on to the context.
            cancellationToken.ThrowIfCancellationRequested();

            // The context call runs before any progress is reported. If it throws, nothing is
            // reported and the exception propagates to the caller.
            context.RequestValues(Name, this.requestableValueCollection, cancellationToken);
            // Reaching this point always reports full progress (1.0) with Passed and the localized
            // success text, so this step has no failing outcome of its own.
            progress.Report(
                new TestExecutionProgress(1.0f, Enums.Enums.TestExecutionState.Passed,
                    new System.Text.StringBuilder().AppendFormat(CultureInfo.InvariantCulture,
                            StringLUT.Success.Format())
                        .ToString()));
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override void RemoveDirtyStateFromChildElements()
        {
            // Clears each value's dirty flag so that IsDirty, which also checks the children, can
            // return false again.
            foreach (var requestValue in this.requestableValueCollection)
            {
                requestValue.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Builds the display text for RequestableValues, one line per value in collection order.
        /// For example, a double value of data type D, named Speed and described as rpm, with both
        /// bounds enabled at 0 and 100, gives "(D) : Speed - rpm [Min: 0 - Max: 100]".
        /// </summary>
        private string GetRequestableValues()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The doubled braces survive interpolation as literal braces, which leaves {0} to {4}
            // as composite-format placeholders followed by the platform newline.
            string basicFormat = $"({{0}}) : {{1}} - {{2}}{Environment.NewLine}";
            string extendedFormat = $"({{0}}) : {{1}} - {{2}} [Min: {{3}} - Max: {{4}}]{Environment.NewLine}";
            string minFormat = $"({{0}}) : {{1}} - {{2}} [Min: {{3}}]{Environment.NewLine}";
            string maxFormat = $"({{0}}) : {{1}} - {{2}} [Max: {{3}}]{Environment.NewLine}";

            foreach (var element in RequestableValues)
            {
                //Standard case where both boundaries are disabled
                bool useMinimum = false;
                bool useMaximum = false;
                // The NaN defaults are never printed, because a layout that shows a bound is
                // chosen only when that bound's flag is true.
                double minValue = double.NaN;
                double maxValue = double.NaN;

                // Only integer and double values carry bounds, and integer bounds are widened to
                // double here. Any other value type keeps both flags false and gets the basic
                // layout.
                if (element is IntegerRequestableValue irv)
                {
                    useMinimum = irv.UseMinimum;
                    useMaximum = irv.UseMaximum;
                    minValue = irv.MinimumValue;
                    maxValue = irv.MaximumValue;
                }
                else if (element is DoubleRequestableValue drv)
                {
                    useMinimum = drv.UseMinimum;
                    useMaximum = drv.UseMaximum;
                    minValue = drv.MinimumValue;
                    maxValue = drv.MaximumValue;
                }

                // The four branches cover each combination of the two flags. For example,
                // UseMinimum alone with a minimum of 5 ends the line with "[Min: 5]".
                if (useMinimum && useMaximum)
                {
                    // The layout is filled using the invariant culture, but the bounds are first
                    // formatted with the current thread culture, so 1.5 appears as 1,5 under a
                    // culture such as German.
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, extendedFormat,
                        element.DataType, element.DisplayName, element.Description,
                        minValue.ToString(Thread.CurrentThread.CurrentCulture),
                        maxValue.ToString(Thread.CurrentThread.CurrentCulture));
                }
                else if (useMinimum)
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, minFormat,
                        element.DataType, element.DisplayName, element.Description,
                        minValue.ToString(Thread.CurrentThread.CurrentCulture));
                }
                else if (useMaximum)
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, maxFormat,
                        element.DataType, element.DisplayName, element.Description,
                        maxValue.ToString(Thread.CurrentThread.CurrentCulture));
                }
                else
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, basicFormat,
                        element.DataType, element.DisplayName, element.Description);
                }
            }
            // TrimEnd drops the newline after the last line, so an empty collection yields an
            // empty string.
            return stringBuilder.ToString().TrimEnd();
        }
        [OnDeserialized]
        [RequiresUnreferencedCode("Needed for the DataContractSerializer to set up the collection changed event handler.")]
        private void OnDeserialized(StreamingContext context)
        {
            // DataContractSerializer does not run the constructors, so the collection and value
            // handlers have to be attached again after deserialization.
            this.requestableValueCollection.CollectionChanged += this.RequestValueCollectionChanged!;
            foreach (var item in this.requestableValueCollection)
            {
                item.PropertyChanged += this.RequestValuePropertyChanged;
            }
        }

        /// <inheritdoc/>
        public override Interfaces.Tests.Types.ITestStepType CreateDeepCopy(Interfaces.Tests.Steps.ITestStep parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // Each value is deep-copied, and the copies go through the normal constructor, which
            // hooks their events for the new parent.
            return new RequestValuesTestStepType(
                this.requestableValueCollection.Select(value => value.CreateDeepCopy()), parent);
        }

        /// <inheritdoc/>
        public override string GetPropertyDisplayValue(Interfaces.Tests.Steps.ITestStepPropertyMetadata propMetadata)
        {
            string propertyValue;
            // Only RequestableValues gets custom text; every other property name uses the base
            // implementation.
            switch (propMetadata.Name)
            {
                case nameof(this.RequestableValues):
                    propertyValue = this.GetRequestableValues();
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

            // The step writes no entry of its own: its export is each value writing itself in
            // collection order with the same arguments.
            foreach (var requestValue in this.RequestableValues)
            {
                requestValue.WriteToXml(decider, parameters, exporter, cancellationToken);
            }
        }

        public override string GetTestStepTypeName() => StringLUT.Step_RequestableValues_DisplayName;
    }
}
