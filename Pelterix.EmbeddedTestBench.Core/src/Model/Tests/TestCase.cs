using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CoreExceptionMessages = Pelterix.EmbeddedTestBench.Core.Resources.ExceptionMessages;
using CoreStrings = Pelterix.EmbeddedTestBench.Core.Resources.StringLUT;
using System.Runtime.Serialization;
using RepeatMode = Pelterix.EmbeddedTestBench.Core.Enums.Enums.RepeatMode;
using ExportType = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportType;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// A repeat interval container for executing test cases
    /// </summary>
    ///
    /// <threadsafety>This instance is not thread-safe.</threadsafety>
    [DataContract(IsReference = true)]
    public sealed class TestCase : ModelBase, ITestCase
    {
        /// <summary>
        /// The name of the test case.
        /// </summary>
        private string displayName = string.Empty;

        /// <summary>
        /// Indicator for the lock state
        /// </summary>
        
        private bool isLocked = false;

        /// <summary>
        /// The description of the test case.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Whether this test case is currently enabled.
        /// </summary>
        private bool? isEnabled = true;

        /// <summary>
        /// A list of keys that this testcase uses to distinguish the testcases inside one device.
        /// </summary>
        private ObservableCollection<IKey> selectedKeys;

        /// <summary>
        /// repeat marked state
        /// </summary>
        private bool repeat;

        /// <summary>
        /// repeat and execute
        /// </summary>
        private bool stopRepeating;

        /// <summary>
        /// repeat mode
        /// </summary>
        private RepeatMode repeatMode;

        /// <summary>
        /// selected repetitions
        /// </summary>
        private int selectedRepetitions;

        /// <summary>
        /// The contained collection of test steps.
        /// </summary>
        [DataMember]
        private readonly NotificationCollection<ITestStep> notificationCollection;

        /// <summary>
        /// The name of the test case.
        /// </summary>
        [DataMember]
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                // A null value and a whitespace-only value are rejected separately, so callers get
                // ArgumentNullException or ArgumentException accordingly.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException(
                    CoreExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
                }

                this.SetProperty(ref this.displayName, value, nameof(this.DisplayName));
            }
        }
        /// <summary>
        /// Whether this test case is currently enabled.
        ///
        /// We do not use an auto generated function here to simply InvokePropertyChanged, since this
        /// also affects other TestSteps and is only performed on UI level.
        /// </summary>
        [DataMember]
        public bool? IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                //Both sides can possibly set the enabled property
                //So we need to update the other test steps here as well to avoid bigger recursions of cross-updates
                this.SetProperty(ref this.isEnabled, value, "IsEnabled");

                // This pushes the new value down to every step. Each step may in turn report back
                // through UpdateOwnEnabledState, which writes isEnabled directly and not through
                // this setter. That keeps the cross-update from recursing.
                OnOwnEnabledChanged();//Needs to be done after "SetProperty" since OnOwnEnabledChanged changes the IsEnabled value
                // The parent is told last, so that it sees the steps' states after they were
                // changed.
                this.TestSpecification?.UpdateOwnEnabledState();
            }
        }

        /// <summary>
        /// The description of the test case.
        /// </summary>
        [DataMember]
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                this.SetProperty(ref this.description, value, nameof(this.Description));
            }
        }

        /// <summary>
        /// A boolean flag that signals whether the action for a testStep should be executed indefinitely
        /// </summary>
        [DataMember]
        public bool Repeat
        {
            get
            {
                return this.repeat;
            }
            set
            {
                this.SetProperty(ref this.repeat, value, nameof(this.Repeat));
            }
        }

        /// <summary>
        /// The rep mode to test step
        /// </summary>
        [DataMember]
        public RepeatMode RepeatMode
        {
            get { return this.repeatMode; }
            set { this.SetProperty(ref this.repeatMode, value, nameof(this.RepeatMode)); }
        }

        /// <summary>
        /// SelectedRepetitions of testCase
        /// </summary>
        [DataMember]
        public int SelectedRepetitions
        {
            get { return this.selectedRepetitions; }
            set { this.SetProperty(ref this.selectedRepetitions, value, nameof(this.SelectedRepetitions)); }
        }

        /// <summary>
        /// set stop repeat
        /// </summary>
        public bool StopRepeating
        {
            get
            {
                return this.stopRepeating;
            }
            set
            {
                this.SetProperty(ref this.stopRepeating, value, nameof(this.StopRepeating));
            }
        }

        /// <summary>
        /// Indicator for isLocked
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.isLocked;
            }
            private set
            {
                // A change notification is raised only on a real change, matching what SetProperty
                // does for the other properties.
                if (value != isLocked)
                {
                    isLocked = value;
                    InvokePropertyChanged(nameof(IsLocked));
                }
            }
        }

        /// <summary>
        /// Indicates if the object state is not in its origin state.
        /// </summary>
        /// <value>True if state is not origin, otherwise false.</value>
        public override bool IsDirty
        {
            get
            {
                // The case counts as dirty when any step is dirty, even if its own state is clean.
                return this.TestSteps.Any(x => x.IsDirty) || base.IsDirty;
            }
        }

        /// <summary>
        /// The parent TestSpecification.
        /// </summary>
        [DataMember]
        public ITestSpecification TestSpecification
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the contained collection of test steps.
        /// </summary>
        /// <value>The collection of test steps.</value>
        public INotificationReadOnlyCollection<ITestStep> TestSteps
        {
            get
            {
                return this.notificationCollection;
            }
        }

        /// <summary>
        /// A list of keys that this testcase uses to distinguish the testcases inside one device. Warning: Use SetProperty( ) to set the value. Otherwise the isDirty-flag will not be correctly set, and the data will not be properly saved.
        /// </summary>
        [DataMember]
        public ObservableCollection<IKey> SelectedKeys
        {
            get
            {
                return this.selectedKeys;
            }

            set
            {
                this.SetProperty(ref selectedKeys, value, nameof(this.SelectedKeys));
            }
        }

        /// <summary>
        /// Gets the keys of this device and the steps which use that key.
        /// This is a list and represents a dictionary.
        /// Note: this spends its time resolving and therefore should only be slightly used.
        /// </summary>
        public IList<KeyValuePair<IKey, IList<ITestStep>>> UsedTestStepKeys
        {
            get
            {
                // The result is rebuilt on every get, with a linear search per key. Callers should
                // cache it rather than read it in a loop.
                List<KeyValuePair<IKey, IList<ITestStep>>> usedTestStepKeys = new List<KeyValuePair<IKey, IList<ITestStep>>>();
                foreach (ITestStep testStep in TestSteps)
                {
                    foreach (IKey key in testStep.SelectedKeys)
                    {
                        // Keys are matched by Identifier, not by reference, so two key instances
                        // with the same identifier share one entry. The first instance seen
                        // becomes the entry's key.
                        KeyValuePair<IKey, IList<ITestStep>> tuples = usedTestStepKeys.FirstOrDefault(x => x.Key.Identifier == key.Identifier);
                        // KeyValuePair is a struct, so FirstOrDefault returns the default pair
                        // (null key, null list) when nothing matches. Comparing against default is
                        // what detects "not found" here.
                        if (tuples.Equals(default(KeyValuePair<IKey, IList<ITestStep>>)))
                        {
                            usedTestStepKeys.Add(new KeyValuePair<IKey, IList<ITestStep>>(key, new List<ITestStep>() { testStep }));
                        }
                        else if (!tuples.Value.Contains(testStep))
                        {
                            // The value list is a reference type, so adding to the copy returned
                            // by FirstOrDefault updates the entry stored in usedTestStepKeys.
                            tuples.Value.Add(testStep);
                        }
                    }
                }
                return usedTestStepKeys;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestCase"/> class.
        /// </summary>
        /// <param name="testSpecification">The associated test specification.</param>
        /// <param name="displayName">The display name.</param>
        public TestCase(ITestSpecification testSpecification, string displayName)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(
                    CoreExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }
            // The parent is required here. The copy constructor does not check it, and relies on
            // CreateDeepCopy having done so.
            this.TestSpecification = testSpecification ?? throw new ArgumentNullException(nameof(testSpecification));
            this.displayName = displayName;

            this.notificationCollection = new NotificationCollection<ITestStep>();
            selectedKeys = new ObservableCollection<IKey>();
            // The repeat settings keep their default values: false, the first RepeatMode value,
            // and zero repetitions.
            stopRepeating = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestCase"/> class.
        /// </summary>
        /// <param name="formerTestCase">The former test case.</param>
        /// <param name="newTestSpecification">The test specification, that is the parent of the new testcase.</param>
        private TestCase(TestCase formerTestCase, ITestSpecification newTestSpecification)
        {
            // Fields are copied directly, so the setters' validation and change notification do
            // not run on the copy.
            this.displayName = formerTestCase.displayName;
            this.description = formerTestCase.description;
            this.isEnabled = formerTestCase.isEnabled;
            this.repeat = formerTestCase.repeat;
            this.repeatMode = formerTestCase.repeatMode;
            this.selectedRepetitions = formerTestCase.selectedRepetitions;

            this.TestSpecification = newTestSpecification;

            // Each step is deep-copied with the new case as its parent, so the steps of the copy
            // never point back to the former case.
            this.notificationCollection = new NotificationCollection<ITestStep>(formerTestCase.TestSteps.Select(
                                                                 testStep => testStep.CreateDeepCopy(this)));

            // The key collection is copied, so a change to one case's SelectedKeys collection does
            // not show up in the other. The key instances themselves are shared.
            selectedKeys = formerTestCase.selectedKeys == null ? null : new ObservableCollection<IKey>(formerTestCase.selectedKeys);
            // The stop flag and the lock state are runtime state and start fresh on a copy.
            stopRepeating = false;
        }
        private void OnOwnEnabledChanged()
        {
            // A null (mixed) state leaves the steps untouched. The null check on the collection
            // guards calls made before the constructor has created it.
            if (isEnabled.HasValue && notificationCollection != null)
            {
                if (isEnabled.Value == true)
                {
                    notificationCollection.ForEach(testStep => testStep.IsEnabled = true);
                }
                else
                {
                    notificationCollection.ForEach(testStep => testStep.IsEnabled = false);
                }
            }
        }

        /// <summary>
        /// Removes the dirty state from all contained test steps.
        /// </summary>
        protected override void RemoveDirtyStateFromChildElements()
        {
            foreach (ITestStep testStep in this.TestSteps)
            {
                testStep.RemoveDirtyState();
            }
        }

        /// <summary>
        /// Recomputes the enabled state from the enabled states of the contained test steps.
        /// </summary>
        void ITestCase.UpdateOwnEnabledState()
        {
            // An empty case yields true for both checks, and the first branch wins. With no steps
            // the case therefore becomes enabled.
            bool allStepsEnabled = this.notificationCollection.All(testStep => testStep.IsEnabled == true);
            bool noStepEnabled = this.notificationCollection.All(testStep => testStep.IsEnabled == false);

            // true when every step is enabled, false when none is, and null for a mix. Example:
            // steps {true, false} give null.
            this.isEnabled = allStepsEnabled == true ? true : noStepEnabled == true ? false : null;

            // The field is written directly to bypass the setter. Going through the setter would
            // push the aggregate back down to the steps and overwrite a mixed state.
            this.InvokePropertyChanged("IsEnabled");

            //We need to notify about IsEnabled being changed!
            this.TestSpecification.UpdateOwnEnabledState();
        }

        #region TestCase functionality

        /// <summary>
        /// Adds a new test step to the end of the list of test steps of the test case.
        /// </summary>
        /// <param name="displayName">The display name of the test step.</param>
        /// <returns>The new test step.</returns>
        public ITestStep AddNewTestStep(string displayName)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(CoreExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }
            TestStep testStep = new TestStep(this, displayName);
            // Adding a step does not recompute the case's enabled state.
            this.notificationCollection.Add(testStep);
            return testStep;
        }

        /// <summary>
        /// Adds a copy of the specified testStep to the test case. If the specified test step is null, a ArgumentNullException is thrown.
        /// </summary>
        /// <param name="testStep">The test step.</param>
        public void AddAsCopy(ITestStep testStep)
        {
            if (testStep == null)
            {
                throw new ArgumentNullException(nameof(testStep));
            }
            // The step is re-parented to this case by the copy. The caller's instance is never
            // added itself.
            ITestStep testStepCopy = testStep.CreateDeepCopy(this);
            this.notificationCollection.Add(testStepCopy);
        }

        /// <summary>
        /// Moves a test step inside the list of test steps.
        /// </summary>
        /// <param name="oldIndex">The old index of the test step.</param>
        /// <param name="newIndex">The new index of the test step.</param>
        public void MoveTestStep(int oldIndex, int newIndex)
        {
            if (oldIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, CoreExceptionMessages.IndexLessThanZero);
            }
            if (newIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, CoreExceptionMessages.IndexLessThanZero);
            }
            if (oldIndex >= this.TestSteps.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, CoreExceptionMessages.IndexGreaterThanCount);
            }
            if (newIndex >= this.TestSteps.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, CoreExceptionMessages.IndexGreaterThanCount);
            }
            // Both indices have already been checked against the current count, so MoveItem is
            // only given valid positions. Moving a step to its own index still marks the case
            // dirty.
            this.notificationCollection.MoveItem(oldIndex, newIndex);
            // The dirty flag is set explicitly here. A reorder changes only the order of the
            // children, so it does not show up as a dirty step.
            this.SetDirty();
        }

        /// <summary>
        /// Removes the test step.
        /// </summary>
        /// <param name="testStepToRemove">The test step to remove.</param>
        /// <returns>
        /// True if testStep successfully removed, otherwise false.
        /// </returns>
        public bool RemoveTestStep(ITestStep testStepToRemove)
        {
            if (testStepToRemove == null)
            {
                throw new ArgumentNullException(nameof(testStepToRemove));
            }
            bool returnValue = this.notificationCollection.Remove(testStepToRemove);
            if (returnValue)
            {
                // A step that was not in the collection leaves the dirty state unchanged.
                this.SetDirty();
            }
            return returnValue;
        }

        /// <summary>
        /// Locks this test case.
        /// </summary>
        public void Lock()
        {
            // The steps are locked before the case's own flag changes. Handlers of the IsLocked
            // notification therefore already see locked steps.
            this.notificationCollection.ForEach(testStep => testStep.Lock());
            this.IsLocked = true;
        }

        /// <summary>
        /// Unlocks this test case.
        /// </summary>
        public void Unlock()
        {
            this.notificationCollection.ForEach(testStep => testStep.Unlock());
            this.IsLocked = false;
        }

        /// <summary>
        /// Creates a deep copy of the TestCase.
        /// </summary>
        /// <param name="parent">The test specification parent.</param>
        /// <returns>The copied TestCase.</returns>
        public ITestCase CreateDeepCopy(ITestSpecification parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }
            return new TestCase(this, parent);
        }

        /// <summary>
        /// Writes the object into the exporter
        /// </summary>
        /// <param name="decider">export decider</param>
        /// <param name="parameters">additional parameters</param>
        /// <param name="exporter">exporter</param>
        /// <param name="cancellationToken">cancellationToken</param>
        public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider, nameof(decider));
            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));

            cancellationToken.ThrowIfCancellationRequested();

            // write what can be written directly
            exporter.CreateKeyValue(nameof(this.DisplayName), this.DisplayName, cancellationToken);
            exporter.CreateKeyValue(nameof(this.Description), this.Description, cancellationToken);
            // The enabled state is exported as a two-valued text, so a mixed (null) state is
            // written as false.
            exporter.CreateKeyValue(nameof(this.IsEnabled), this.IsEnabled == true ? CoreStrings.TestStep_Export_TextOfBool_True : CoreStrings.TestStep_Export_TextOfBool_False, cancellationToken);

            // The suffix keeps this element name distinct from the step-level selected keys
            // element.
            exporter.StartElement(nameof(this.SelectedKeys) + "TestCase");
            foreach (IKey key in this.SelectedKeys)
            {
                exporter.CreateSelfUsedKeysKeyValueCaptionEntries(CoreStrings.Export_SelectedTestCaseKey, key.Name, key.Identifier, cancellationToken);
            }
            exporter.WriteEndElement();

            exporter.StartElement(nameof(this.UsedTestStepKeys));
            foreach (KeyValuePair<IKey, IList<ITestStep>> kvp in this.UsedTestStepKeys)
            {
                // Example: steps "Init" and "Read" that use one key export as "Init, Read".
                var usedBy = String.Join(", ", kvp.Value.Select(x => x.DisplayName).ToList());
                exporter.CreateUsedKeysKeyValueCaptionEntries(kvp.Key.Name, kvp.Key.Identifier, usedBy, cancellationToken);
            }
            exporter.WriteEndElement();

            // Test steps are written only for this export type. Other export types emit just the
            // case-level data and the key summaries.
            if (decider.CurrentExportType == ExportType.TestProject)
            {
                // if this is the test spec of a testcase only, only write the relevant (== filtered by the decider) test steps
                exporter.StartElement(nameof(this.TestSteps));

                // we write every test step (which is accepted by the decider)
                foreach (ITestStep testStep in this.notificationCollection.Where(decider.ShouldBeExported))
                {
                    exporter.StartElement("TestStep");
                    testStep.WriteToXml(decider, parameters, exporter, cancellationToken);
                    exporter.WriteEndElement();
                }
                exporter.WriteEndElement();
            }
        }

        #endregion
    }

}
