using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.Xml.Schema;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// Represents a Test Project that can be executed. Inherits from <see cref="ModelBase"/>
    /// Implements <see cref="ITestProject"/> 
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class TestProject : ModelBase, ITestProject
    {
        #region Fields

        /// <summary>
        /// Display name of the Test Project
        /// </summary>
        private string displayName = string.Empty;

        /// <summary>
        /// Description of the Test Project
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Determines whether the test project is read-only or not.
        /// </summary>
        private bool isLocked = false;

        /// <summary>
        /// Contains all the test specifications to be executed when executing a test project.
        /// </summary>
        [DataMember]
        private readonly NotificationCollection<ITestSpecification> notificationCollectionTestSpecification;

        /// <summary>
        /// Contains all the hardware to be used when executing a test project.
        /// </summary>
        [DataMember]
        private readonly NotificationCollection<IHardware> notificationCollectionHardware;

        /// <summary>
        /// Contains all key details for export and robot control like Start, Cancel, TestCaseSelection.
        /// </summary>
        [DataMember]
        private readonly ObservableCollection<IKey> notificationCollectionKey;

        /// <summary>
        /// Contains all key types of the test project.
        /// </summary>
        [DataMember]
        private ObservableCollection<IKeyType> notificationCollectionKeyTypes;

        /// <summary>
        /// Contains all key categories of the test project.
        /// </summary>
        [DataMember]
        private ObservableCollection<IKeyCategory> notificationCollectionKeyCategories;

        /// <summary>
        /// Export related settings. May be null if the ETB-File was created by an older version.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        private IExportSettings exportSettings;

        #endregion Fields

        #region Properties


        /// <summary>
        /// Version of the Test Project
        /// </summary>
        [DataMember]
        public Version Version { get; private set; }

        /// <summary>
        /// See <see cref="ITestProject.DisplayName"/>
        /// </summary>
        [DataMember]
        public string DisplayName
        {
            get => displayName;
            set
            {
                // Null is rejected separately so that callers get ArgumentNullException, not
                // ArgumentException. Empty or whitespace-only names such as "  " are rejected as
                // well.
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
                }

                // SetProperty is used so that a real change raises a notification and, through the
                // base class, affects dirty tracking.
                SetProperty(ref displayName, value);
            }
        }

        /// <summary>
        /// See <see cref="ITestProject.Description"/>
        /// </summary>
        [DataMember]
        public string Description
        {
            get => description;
            set
            {
                // Unlike DisplayName, an empty or whitespace-only description is allowed. Only
                // null is refused.
                if (value is null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                SetProperty(ref description, value);
            }
        }

        /// <summary>
        /// See <see cref="ITestProject.IsLocked"/>
        /// </summary>
        public bool IsLocked
        {
            get => isLocked;

            // The setter is private, so the lock state is only changed through Lock and Unlock, or
            // carried over by the copy constructor.
            private set
            {
                if (value != isLocked)
                {
                    isLocked = value;
                    InvokePropertyChanged(nameof(IsLocked));
                }
            }
        }

        /// <summary>
        /// See <see cref="ITestProject.Hardwares"/>
        /// </summary>
        public INotificationReadOnlyCollection<IHardware> Hardwares => notificationCollectionHardware;

        /// <summary>
        /// See <see cref="ITestProject.TestSpecifications"/>
        /// </summary>
        public INotificationReadOnlyCollection<ITestSpecification> TestSpecifications => notificationCollectionTestSpecification;
        
        /// <summary>
        /// See <see cref="ITestProject.Keys"/>
        /// </summary>
        public ObservableCollection<IKey> Keys => notificationCollectionKey;

        /// <summary>
        /// See <see cref="ITestProject.KeyTypes"/>
        /// </summary>
        public ObservableCollection<IKeyType> KeyTypes => notificationCollectionKeyTypes;

        /// <summary>
        /// See <see cref="ITestProject.KeyCategories"/>
        /// </summary>
        public ObservableCollection<IKeyCategory> KeyCategories => notificationCollectionKeyCategories;

        /// <summary>
        /// See <see cref="ITestProject.ExportSettings"/>
        /// </summary>
        public IExportSettings ExportSettings { get => exportSettings; set => SetProperty(ref exportSettings, value); }


        /// <inheritdoc cref="ICanBeDirty.IsDirty"/>
        public override bool IsDirty => TestSpecifications.Any(x => x.IsDirty)
                                    || Hardwares.Any(x => x.IsDirty)
                                    || Keys.Any(x => x.IsDirty)
                                    || KeyCategories.Any(x => x.IsDirty)
                                    || KeyTypes.Any(x => x.IsDirty)
                                    || base.IsDirty;

        #endregion Properties

        /// <summary>
        /// Parameterized constructor for a named project 
        /// </summary>
        /// <param name="displayName">Display name of the test project</param>
        /// <exception cref="ArgumentNullException"></exception>
        public TestProject(string displayName) : this()
        {
            // These are the same name rules as the DisplayName setter, checked here because the
            // setter is not used.
            if (displayName is null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }
            // The field is set directly, bypassing the setter. Constructing a named project
            // therefore raises no property change.
            this.displayName = displayName;
        }

        /// <summary>
        /// Parameterless constructor for the serializer, the current <see cref="VersionInfo"/>.<see cref="VersionInfo.CurrentVersion"/> will be used as version.
        /// </summary>
        public TestProject()
        {
            // Every new or deserialized instance starts with the current version. A Version member
            // read from a file replaces it afterwards.
            Version = VersionInfo.CurrentVersion;

            // The collection fields are assigned only in constructors. The serializer fills the
            // readonly ones through their DataMember entries.
            notificationCollectionTestSpecification = new NotificationCollection<ITestSpecification>();
            notificationCollectionHardware = new NotificationCollection<IHardware>();

            notificationCollectionKey = new ObservableCollection<IKey>();
            notificationCollectionKeyTypes = new ObservableCollection<IKeyType>();
            notificationCollectionKeyCategories = new ObservableCollection<IKeyCategory>();

        }

        /// <summary>
        /// Private copy constructor to create deep copies of <see cref="TestProject"/>
        /// </summary>
        /// <param name="testProject">Instance to copy</param>
        private TestProject(TestProject testProject)
        {
            displayName = testProject.displayName;
            description = testProject.description;
            // The lock state moves with the copy. A copy made from a locked project starts locked,
            // and the copied children carry whatever lock state their own CreateDeepCopy gives
            // them.
            isLocked = testProject.isLocked;

            // Each child is deep copied, so locking, editing or clearing dirty state on the copy
            // leaves the source project's children unchanged.
            notificationCollectionHardware = new NotificationCollection<IHardware>(testProject.notificationCollectionHardware.Select(hardware => hardware.CreateDeepCopy()));
            // Test specifications get this new project as their owner. The hardware, keys, key
            // types and key categories are copied without a project reference.
            notificationCollectionTestSpecification = new NotificationCollection<ITestSpecification>(testProject.notificationCollectionTestSpecification.Select(testSpecification => testSpecification.CreateDeepCopy(this)));
            // Plugin steps share their hardware on copy, so the copied steps still point at this
            // project's hardware; point them at the copies (same position), which the copied
            // open/close hardware steps list.
            var sourceHardwares = testProject.notificationCollectionHardware.ToList();
            var copiedHardwares = notificationCollectionHardware.ToList();
            foreach (var stepTypeObject in notificationCollectionTestSpecification.SelectMany(testSpecification => testSpecification.TestCases)
                                                                                   .SelectMany(testCase => testCase.TestSteps)
                                                                                   .Select(testStep => testStep.StepTypeObject))
            {
                var hardwareType = stepTypeObject.GetReferencedHardwareType();
                int index = sourceHardwares.FindIndex(hardware => ReferenceEquals(hardware.HardwareTypeObject, hardwareType));
                var property = index < 0 ? null : stepTypeObject.GetType().GetProperties()
                    .FirstOrDefault(propertyInfo => propertyInfo.CanWrite && propertyInfo.GetIndexParameters().Length == 0 && ReferenceEquals(propertyInfo.GetValue(stepTypeObject), hardwareType));
                property?.SetValue(stepTypeObject, copiedHardwares[index].HardwareTypeObject);
            }

            Version = testProject.Version;
            exportSettings = testProject.exportSettings;
            
            notificationCollectionKey = new ObservableCollection<IKey>(testProject.notificationCollectionKey.Select(key => key.CreateDeepCopy()));
            notificationCollectionKeyTypes = new ObservableCollection<IKeyType>(testProject.notificationCollectionKeyTypes.Select(kt => kt.CreateDeepCopy()));
            notificationCollectionKeyCategories = new ObservableCollection<IKeyCategory>(testProject.notificationCollectionKeyCategories.Select(kc => kc.CreateDeepCopy()));
        }

        /// <summary>
        /// This is called from the base class while it clears dirty state. Every collection that
        /// counts toward IsDirty must be walked here, or IsDirty would stay true after a save.
        /// </summary>
        protected override void RemoveDirtyStateFromChildElements()
        {
            notificationCollectionTestSpecification.ForEach(testSpecification => testSpecification.RemoveDirtyState());
            notificationCollectionHardware.ForEach(hardware => hardware.RemoveDirtyState());
            foreach (var key in notificationCollectionKey)
            {
                key.RemoveDirtyState();
            }
            foreach (var keyType in notificationCollectionKeyTypes)
            {
                keyType.RemoveDirtyState();
            }
            foreach (var keyCategory in notificationCollectionKeyCategories)
            {
                keyCategory.RemoveDirtyState();
            }
        }


        /// <summary>
        /// Adds a new <see cref="TestSpecification"/> to the test project
        /// </summary>
        /// <param name="displayName">Name of the test specification</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public void AddEmptyTestSpecification(string displayName)
        {
            if (displayName is null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }
            // The new specification is created with this project as its owner before it is added.
            var testSpecification = new TestSpecification(this, displayName);
            notificationCollectionTestSpecification.Add(testSpecification);
            SetDirty();
        }

        /// <summary>
        /// Adds a new empty hardware to the test project
        /// </summary>
        /// <param name="displayName">Name of the hardware</param>
        public void AddEmptyHardware(string displayName)
        {
            if (displayName is null)
            {
                throw new ArgumentNullException(nameof(displayName));
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }
            // This adds an empty hardware under the given name and marks the project dirty.
            var hardware = new Model.Hardwares.Hardware(displayName);
            notificationCollectionHardware.Add(hardware);
            SetDirty();
        }

        /// <summary>
        /// Adds a deep copy of a <see cref="ITestSpecification"/> to the cloned project
        /// </summary>
        /// <param name="testSpecification">Source model to copy from</param>
        public void AddTestSpecificationAsCopy(ITestSpecification testSpecification)
        {
            if (testSpecification is null)
            {
                throw new ArgumentNullException(nameof(testSpecification));
            }
            // Unlike AddEmptyTestSpecification, adding a copy does not call SetDirty. Any dirty
            // state comes only from the copied item through IsDirty.
            var newTestSpecification = testSpecification.CreateDeepCopy(this);
            notificationCollectionTestSpecification.Add(newTestSpecification);
        }

        /// <summary>
        /// Clears all test specifications from the test project
        /// </summary>
        public void ClearTestSpecifications()
        {
            // Clearing an empty collection does not mark the project dirty. The same applies to
            // ClearHardwares.
            if (notificationCollectionTestSpecification.Count > 0)
            {
                SetDirty();
            }
            notificationCollectionTestSpecification.Clear();
        }

        /// <summary>
        /// Clears all hardwares from the test project
        /// </summary>
        public void ClearHardwares()
        {
            if (notificationCollectionHardware.Count > 0)
            {
                SetDirty();
            }
            notificationCollectionHardware.Clear();
        }

        /// <summary>
        /// moves a test specification from one index to another
        /// </summary>
        /// <param name="oldIndex">old index of the test specification</param>
        /// <param name="newIndex">new index of the test specification</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void MoveTestSpecification(int oldIndex, int newIndex)
        {
            if (oldIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, ExceptionMessages.IndexLessThanZero);
            }
            if (newIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, ExceptionMessages.IndexLessThanZero);
            }
            // Both indices must refer to existing items. The largest valid index is Count - 1, so
            // with 3 specifications a newIndex of 3 is rejected. A move to the same index still
            // marks the project dirty.
            if (oldIndex >= TestSpecifications.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(oldIndex), oldIndex, ExceptionMessages.IndexGreaterThanCount);
            }
            if (newIndex >= TestSpecifications.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(newIndex), newIndex, ExceptionMessages.IndexGreaterThanCount);
            }
            notificationCollectionTestSpecification.MoveItem(oldIndex, newIndex);
            SetDirty();
        }

        /// <summary>
        /// Removes a test specification from the test project
        /// </summary>
        /// <param name="testSpecification">instance of a test specification to remove</param>
        /// <returns>True if the test specification was removed, false otherwise</returns>
        public bool Remove(ITestSpecification? testSpecification)
        {
            // A null argument is not an error here and returns false without changing anything.
            // The project is only marked dirty when an item was actually removed.
            if (testSpecification is null)
            {
                return false;
            }
            var result = notificationCollectionTestSpecification.Remove(testSpecification);
            if (result)
            {
                SetDirty();
            }
            return result;
        }

        /// <summary>
        /// Adds a deep copy if the given hardware to the cloned project
        /// </summary>
        /// <param name="hardware">Source model to copy from</param>
        public void AddHardwareAsCopy(IHardware hardware)
        {
            if (hardware is null)
            {
                throw new ArgumentNullException(nameof(hardware));
            }
            // The copy is stored, never the given instance. Changes to the source hardware after
            // this call do not reach this project.
            notificationCollectionHardware.Add(hardware.CreateDeepCopy());
        }

        /// <summary>
        /// Removes a hardware from the test project
        /// </summary>
        /// <param name="hardware">instance of a hardware to remove</param>
        /// <returns>True if the hardware was removed, false otherwise</returns>
        public bool Remove(IHardware? hardware)
        {
            if (hardware is null)
            {
                return false;
            }
            var result = notificationCollectionHardware.Remove(hardware);
            if (result)
            {
                SetDirty();
            }
            return result;
        }

        /// <summary>
        /// Locks the Test Project and all child test specifications
        /// </summary>
        public void Lock()
        {
            // Lock is pushed to every child before the project's own flag changes. IsLocked
            // therefore only reports true after all children are locked.
            notificationCollectionTestSpecification.ForEach(testSpecification => testSpecification.Lock());
            notificationCollectionHardware.ForEach(hardware => hardware.Lock());
            foreach (var key in Keys)
            {
                key.Lock();
            }

            foreach (var keyCategories in KeyCategories)
            {
                keyCategories.Lock();
            }
            foreach (var keyType in KeyTypes)
            {
                keyType.Lock();
            }

            // This raises PropertyChanged only when the value actually changes, so locking twice
            // notifies once.
            IsLocked = true;
        }


        /// <summary>
        /// Unlocks the Test Project and all child test specifications
        /// </summary>
        public void Unlock()
        {
            // Unlock mirrors Lock over the same five collections. A collection added to one method
            // has to be added to the other.
            notificationCollectionTestSpecification.ForEach(testSpecification => testSpecification.Unlock());
            notificationCollectionHardware.ForEach(hardware => hardware.Unlock());
            foreach (var key in Keys)
            {
                key.Unlock();
            }

            foreach (var keyCategories in KeyCategories)
            {
                keyCategories.Unlock();
            }

            foreach (var keyTypes in KeyTypes)
            {
                keyTypes.Unlock();
            }
            IsLocked = false;
        }

        /// <summary>
        /// Creates a deep copy of <see cref="TestProject"/>
        /// </summary>
        /// <returns>New instance of <see cref="TestProject"/></returns>
        public ITestProject CreateDeepCopy()
        {
            // The result shares no child instances with this project.
            return new TestProject(this);
        }

        /// <inheritdoc cref="IXmlExportable.WriteToXml(IExportElementDecider, ICollection{KeyValuePair{string, string}}, IExporter, CancellationToken)"/>
        public void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>>? parameters, IExporter exporter, CancellationToken cancellationToken)
        {
            // Version is checked first because of the deserialization path. The serializer can
            // leave it null when an older file has no Version member, and Version.ToString() below
            // would then fail partway through an export. Checking it first makes the call fail
            // before any element is started.
            ArgumentNullException.ThrowIfNull(Version, nameof(Version));

            ArgumentNullException.ThrowIfNull(decider, nameof(decider));

            ArgumentNullException.ThrowIfNull(exporter, nameof(exporter));

            // A token that is already cancelled stops the export before any element is started.
            // Later checks are left to the exporter and the child writers, which receive the
            // token.
            cancellationToken.ThrowIfCancellationRequested();

            exporter.StartElement("TestProject");

            // Metadata -> No decision required
            exporter.CreateKeyValue("Version", Version.ToString(), cancellationToken);
            exporter.CreateKeyValue("DisplayName", displayName, cancellationToken);
            // Description is written even when empty. Together with Version and DisplayName, these
            // metadata values are exported regardless of the decider.
            exporter.CreateKeyValue("Description", Description, cancellationToken);

            // Hardware, keys, key categories and key types are all-or-nothing sections. When a
            // flag is false, its wrapper element is left out entirely instead of being written
            // empty.
            if (decider.ExportHardware)
            {
                exporter.StartElement("Hardwares");
                foreach (var hardware in notificationCollectionHardware)
                {
                    // The project opens and closes each child's wrapper element. The child's
                    // WriteToXml only writes content inside it, so every StartElement needs
                    // exactly one matching WriteEndElement.
                    exporter.StartElement("Hardware");
                    hardware.WriteToXml(decider, parameters, exporter, cancellationToken);
                    exporter.WriteEndElement();
                }
                exporter.WriteEndElement();
            }

            // One flag controls three sibling sections, written in this order: Keys,
            // KeyCategories, KeyTypes.
            if (decider.ExportKeys)
            {
                exporter.StartElement("Keys");
                foreach (var key in notificationCollectionKey)
                {
                    exporter.StartElement("Key");
                    key.WriteToXml(decider, parameters, exporter, cancellationToken);
                    exporter.WriteEndElement();
                }
                exporter.WriteEndElement();

                exporter.StartElement("KeyCategories");
                foreach (var keyCategory in KeyCategories)
                {
                    exporter.StartElement("KeyCategory");
                    keyCategory.WriteToXml(decider, parameters, exporter, cancellationToken);
                    exporter.WriteEndElement();
                }
                exporter.WriteEndElement();

                exporter.StartElement("KeyTypes");
                foreach (var keyType in KeyTypes)
                {
                    exporter.StartElement("KeyType");
                    keyType.WriteToXml(decider, parameters, exporter, cancellationToken);
                    exporter.WriteEndElement();
                }
                exporter.WriteEndElement();
            }

            exporter.StartElement("TestSpecifications");
            // Only test specifications that the decider accepts are written. The
            // TestSpecifications element is always emitted, and it stays empty when none pass or
            // the project has none.
            foreach (var testSpecification in notificationCollectionTestSpecification.Where(decider.ShouldBeExported))
            {
                exporter.StartElement("TestSpecification");
                testSpecification.WriteToXml(decider, parameters, exporter, cancellationToken);
                exporter.WriteEndElement();
            }
            exporter.WriteEndElement();

            // This closes the TestProject element opened at the start. If a child throws or
            // cancellation is raised partway through, the exporter is left with open elements.
            exporter.WriteEndElement();
        }
    }
}
