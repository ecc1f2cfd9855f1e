namespace Pelterix.EmbeddedTestBench.Core.Model.Tests;

using System.Runtime.Serialization;
using Interfaces;
using Interfaces.Common;
using Interfaces.Export;
using Interfaces.Keys;
using Interfaces.Tests;
using Interfaces.Tests.Cases;
using Interfaces.Tests.Specifications;
using Interfaces.Tools;
using Resources;
using Tools;

/// <summary>
/// Represents a test specification.
/// </summary>
[DataContract(IsReference = true)]
public sealed class TestSpecification : ModelBase, ITestSpecification
{
    private string displayName;
    private string author = string.Empty;
    private string description;
    /// <summary>
    /// A new specification has no cases and starts enabled, which agrees with the state derived for
    /// an empty collection.
    /// </summary>
    private bool? isEnabled = true;
    private bool repeat;
    private bool stopRepeating;
    private Enums.Enums.RepeatMode repeatMode;
    private int selectedRepetitions;
    private bool isLocked;

    [DataMember] private readonly NotificationCollection<ITestCase> notificationCollection;

    /// <summary>
    /// Initializes a new instance of the <see cref="TestSpecification"/> class.
    /// </summary>
    /// <param name="testProject">The test project.</param>
    /// <param name="displayName">The display name.</param>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="displayName"/> or <paramref name="testProject"/> is null.
    /// </exception>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the <paramref name="displayName"/> only contains whitespaces.
    /// </exception>
    public TestSpecification(ITestProject testProject, string displayName)
    {
        if (displayName == null)
        {
            throw new ArgumentNullException(nameof(displayName));
        }

        // Null is checked separately above so that a null name raises ArgumentNullException and
        // not ArgumentException.
        if (string.IsNullOrWhiteSpace(displayName))
        {
            throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
        }

        TestProject = testProject ?? throw new ArgumentNullException(nameof(testProject));
        this.displayName = displayName;
        description = string.Empty;
        stopRepeating = false;
        notificationCollection = new NotificationCollection<ITestCase>();
    }

    /// <summary>
    /// Copy constructor for CreateDeepCopy. Each case is copied with this new instance as its
    /// parent, so the copies never point back at the former specification. Lock state is not copied
    /// and StopRepeating starts false, so the copy begins unlocked and not stopping.
    /// </summary>
    private TestSpecification(TestSpecification formerTestSpecification, ITestProject newTestProject)
    {
        displayName = formerTestSpecification.displayName;
        description = formerTestSpecification.description;
        author = formerTestSpecification.author;
        isEnabled = formerTestSpecification.isEnabled;
        repeat = formerTestSpecification.repeat;
        repeatMode = formerTestSpecification.RepeatMode;
        selectedRepetitions = formerTestSpecification.SelectedRepetitions;
        TestProject = newTestProject;
        stopRepeating = false;
        // The lambda passes this before the constructor has finished; the copied fields above are
        // set first, so the cases see them, but the collection field is still null while they are
        // copied.
        notificationCollection =
            new NotificationCollection<ITestCase>(
                formerTestSpecification.TestCases.Select(testCase => testCase.CreateDeepCopy(this)));
    }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    /// <value>The name of the display.</value>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="value"/> is null.
    /// </exception>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the <paramref name="value"/> is an empty string.
    /// </exception>
    [DataMember]
    public string DisplayName
    {
        get => displayName;
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
            }

            SetProperty(ref displayName, value);
        }
    }

    /// <summary>
    /// Gets the author.
    /// </summary>
    /// <value>The author.</value>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="value"/> is null.
    /// </exception>
    [DataMember]
    public string Author
    {
        get => author;
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            SetProperty(ref author, value);
        }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="value"/> is null.
    /// </exception>
    [DataMember]
    public string Description
    {
        get => description;
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            SetProperty(ref description, value);
        }
    }

    /// <summary>
    /// Gets the State.
    /// </summary>
    /// <value>True, false or null</value>
    /// <remarks>
    /// Null is for setting isEnabled to null, when the Specification is opened. It may contain TestCases which are
    /// both enabled and disabled.
    /// </remarks>
    [DataMember]
    public bool? IsEnabled
    {
        get => isEnabled;
        set
        {
            // The push-down runs even when SetProperty saw no change, so setting true again
            // re-enables every case.
            SetProperty(ref isEnabled, value);
            OnOwnEnabledChanged();
        }
    }


    [DataMember]
    public bool Repeat
    {
        get => repeat;
        set => SetProperty(ref repeat, value);
    }

    public bool StopRepeating
    {
        get => stopRepeating;
        set => SetProperty(ref stopRepeating, value);
    }


    [DataMember]
    public Enums.Enums.RepeatMode RepeatMode
    {
        get => repeatMode;
        set => SetProperty(ref repeatMode, value);
    }

    [DataMember]
    public int SelectedRepetitions
    {
        get => selectedRepetitions;
        set => SetProperty(ref selectedRepetitions, value);
    }

    public bool IsLocked
    {
        get => isLocked;
        private set
        {
            // Notifies only on a real change, matching SetProperty for the other properties.
            if (value == isLocked)
            {
                return;
            }

            isLocked = value;
            InvokePropertyChanged();
        }
    }

    /// <inheritdoc/>
    public override bool IsDirty => TestCases.Any(x => x.IsDirty) || base.IsDirty;

    /// <summary>
    /// Gets the Testproject the TestSpecification belongs to.
    /// </summary>
    /// <value> The Testproject.</value>
    [DataMember(EmitDefaultValue = false)]
    public ITestProject TestProject { get; private set; }

    /// <summary>
    /// Gets the TestCases of this TestSpecification.
    /// </summary>
    /// <value> The TestCases.</value>
    public INotificationReadOnlyCollection<ITestCase> TestCases => notificationCollection;

    /// <summary>
    /// Gets the TestCase Keys of this TestSpecification.
    /// </summary>
    /// <value> The TestCase Keys.</value>
    public IList<KeyValuePair<IKey, IList<ITestCase>>> TestCaseKeys
    {
        // Built anew on every read by walking all cases. Order follows the first test case that
        // uses each key: keys a case selects come before keys used in its test steps. For example,
        // case A selecting k1 and case B using k1 and k2 gives [k1 → {A, B}, k2 → {B}].
        get
        {
            var toReturn = new List<KeyValuePair<IKey, IList<ITestCase>>>();
            foreach (var testCase in TestCases)
            {
                foreach (var key in testCase.SelectedKeys)
                {
                    AddKey(toReturn, testCase, key);
                }

                foreach (var testStepUsedKey in testCase.UsedTestStepKeys)
                {
                    AddKey(toReturn, testCase, testStepUsedKey.Key);
                }
            }

            return toReturn;
        }
    }

    #region Public Methods

    /// <summary>
    /// Adds a new TestCase with the given DisplayName.
    /// </summary>
    /// <param name="displayName">Testcase DisplayName.</param>
    /// <returns>The acquired TestCase.</returns>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="displayName"/> is null.
    /// </exception>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the <paramref name="displayName"/> only
    /// contains whitespaces.
    /// </exception>
    public ITestCase AddNewTestCase(string displayName)
    {
        if (displayName == null)
        {
            throw new ArgumentNullException(nameof(displayName));
        }

        if (string.IsNullOrWhiteSpace(displayName))
        {
            throw new ArgumentException(
                ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces,
                nameof(displayName));
        }

        var toAdd = new TestCase(this, displayName);
        // The new case is built with this specification as its parent before it is added to the
        // collection.
        notificationCollection.Add(toAdd);
        return toAdd;
    }

    /// <summary>
    /// Adds a deep copy of the given TestCase to this TestSpecification.
    /// </summary>
    /// <param name="testCase">The TestCase to copy.</param>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="testCase"/> is null.
    /// </exception>
    public void AddAsCopy(ITestCase testCase)
    {
        if (testCase is null)
        {
            throw new ArgumentNullException(nameof(testCase));
        }

        // Copies rather than moves: the source case stays in its own specification, and the copy
        // is parented here.
        var toAdd = testCase.CreateDeepCopy(this);
        notificationCollection.Add(toAdd);
    }

    /// <summary>
    /// Changes the position of a TestCase.
    /// In other words: It will change
    /// the Index of a TestCase from an old value to
    /// a new value.
    /// </summary>
    /// <param name="oldIndex">Old index.</param>
    /// <param name="newIndex">New index.</param>
    /// <exception cref="System.ArgumentOutOfRangeException">
    /// Thrown when the <paramref name="oldIndex"/> or
    /// the <paramref name="newIndex"/> are not between
    /// 0 and the collectionSize - 1 .
    /// </exception>
    public void MoveTestCase(int oldIndex, int newIndex)
    {
        if (oldIndex < 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(oldIndex),
                oldIndex,
                ExceptionMessages.IndexLessThanZero);
        }

        if (newIndex < 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(newIndex),
                newIndex,
                ExceptionMessages.IndexLessThanZero);
        }

        // Both indexes must name an existing position, so moving to the end needs Count - 1, not
        // Count.
        if (oldIndex >= TestCases.Count)
        {
            throw new ArgumentOutOfRangeException(
                nameof(oldIndex),
                oldIndex,
                ExceptionMessages.IndexGreaterThanCount);
        }

        if (newIndex >= TestCases.Count)
        {
            throw new ArgumentOutOfRangeException(
                nameof(newIndex),
                newIndex,
                ExceptionMessages.IndexGreaterThanCount);
        }

        notificationCollection.MoveItem(oldIndex, newIndex);
        // Reordering does not go through SetProperty, so the dirty flag is set explicitly.
        SetDirty();
    }

    /// <summary>
    /// Removes a TestCase from the TestSpecification.
    /// </summary>
    /// <param name="testCaseToRemove">The Test Case to remove.</param>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when the <paramref name="testCaseToRemove"/> is null.
    /// </exception>
    /// <returns>True if the TestCase was successfully removed. False otherwise.</returns>
    public bool RemoveTestCase(ITestCase testCaseToRemove)
    {
        if (testCaseToRemove is null)
        {
            throw new ArgumentNullException(nameof(testCaseToRemove));
        }

        var toReturn = notificationCollection.Remove(testCaseToRemove);

        // Only a removal that happened marks the specification dirty; removing a case that is not
        // held returns false and leaves the state unchanged.
        if (toReturn)
        {
            SetDirty();
        }

        return toReturn;
    }

    /// <inheritdoc/>
    public void Lock()
    {
        // Cases are locked before the flag is raised, so listeners to IsLocked see the cases
        // already locked.
        notificationCollection.ForEach(testCase => testCase.Lock());
        IsLocked = true;
    }

    /// <inheritdoc/>
    public void Unlock()
    {
        notificationCollection.ForEach(testCase => testCase.Unlock());
        IsLocked = false;
    }

    /// <inheritdoc/>
    public ITestSpecification CreateDeepCopy(ITestProject parent)
    {
        if (parent is null)
        {
            throw new ArgumentNullException(nameof(parent));
        }

        return new TestSpecification(this, parent);
    }

    #endregion

    /// <inheritdoc/>
    void ITestSpecification.UpdateOwnEnabledState()
    {
        // On an empty collection All is true for both checks, so a specification without test
        // cases derives true. A case whose own state is null fails both checks and forces the
        // mixed state.
        var allEnabled = notificationCollection.All(testCase => testCase.IsEnabled.HasValue && testCase.IsEnabled.Value);
        var allDisabled = notificationCollection.All(testCase => testCase.IsEnabled.HasValue && !testCase.IsEnabled.Value);

        bool? newState;
        if (allEnabled)
        {
            newState = true;
        }
        else if (allDisabled)
        {
            newState = false;
        }
        else
        {
            newState = null;
        }

        // Writes the field directly instead of going through IsEnabled, so the derived state is
        // not pushed back down to the test cases through OnOwnEnabledChanged. The change
        // notification is still raised by hand.
        isEnabled = newState;
        InvokePropertyChanged(nameof(IsEnabled));
    }

    private void OnOwnEnabledChanged()
    {
        // Null means the cases are mixed, so nothing is pushed down. The null check on the
        // collection guards against the setter running before the collection exists.
        if (!isEnabled.HasValue || notificationCollection == null)
        {
            return;
        }

        if (isEnabled.Value)
        {
            // Each case receives the value through its own setter, so a case with mixed children
            // is overwritten too.
            notificationCollection.ForEach(testCase => testCase.IsEnabled = true);
        }
        else
        {
            notificationCollection.ForEach(testCase => testCase.IsEnabled = false);
        }
    }

    private static void AddKey(
        IList<KeyValuePair<IKey, IList<ITestCase>>> dic,
        ITestCase testCase,
        IKey key)
    {
        var keyValuePair =
            dic.FirstOrDefault(x => x.Key.Identifier == key.Identifier);
        if (keyValuePair.Equals(default(KeyValuePair<IKey, IList<ITestCase>>)))
        {
            dic.Add(new KeyValuePair<IKey, IList<ITestCase>>(key, new List<ITestCase> { testCase }));
        }
        else
        {
            // Keeps each test case at most once per key, even when it both selects the key and
            // uses it in a test step.
            if (!keyValuePair.Value.Contains(testCase))
            {
                keyValuePair.Value.Add(testCase);
            }
        }
    }

    protected override void RemoveDirtyStateFromChildElements()
    {
        foreach (var testCase in TestCases)
        {
            testCase.RemoveDirtyState();
        }
    }

    /// <inheritdoc/>
    public void WriteToXml(IExportElementDecider decider,
        ICollection<KeyValuePair<string, string>> parameters,
        IExporter exporter,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(decider);
        ArgumentNullException.ThrowIfNull(exporter);
        cancellationToken.ThrowIfCancellationRequested();
        exporter.CreateKeyValue("DisplayName", DisplayName, cancellationToken);
        exporter.CreateKeyValue("Description", Description, cancellationToken);
        exporter.CreateKeyValue("Author", Author, cancellationToken);
        // The mixed state null exports the same as false.
        exporter.CreateKeyValue("IsEnabled",
            IsEnabled.GetValueOrDefault()
                ? StringLUT.TestStep_Export_TextOfBool_True
                : StringLUT.TestStep_Export_TextOfBool_False,
            cancellationToken);

        //TestCaseKeys
        exporter.StartElement("TestCaseKeys");
        // The caption lists the display names of every case that uses the key, for example "Case
        // A, Case B".
        foreach (var key in TestCaseKeys)
        {
            var caption = string.Join(", ", key.Value.Select(x => x.DisplayName).ToList());
            exporter.CreateUsedKeysKeyValueCaptionEntries(
                key.Key.Name,
                key.Key.Identifier,
                caption,
                cancellationToken);
        }

        exporter.WriteEndElement();
        // Test cases are written only for a full XML export; other export types get only the
        // header values and the key table.
        if (decider.CurrentExportType == Enums.Enums.ExportType.TestProject)
        {
            // TestCases
            exporter.StartElement("TestCases");
            // The decider filters cases individually. Each one is wrapped in its own TestCase
            // element, and the case writes only its contents.
            foreach (var testCase in notificationCollection.Where(decider.ShouldBeExported))
            {
                exporter.StartElement("TestCase");
                testCase.WriteToXml(decider, parameters, exporter, cancellationToken);
                exporter.WriteEndElement();
            }

            exporter.WriteEndElement();
        }
    }
}
