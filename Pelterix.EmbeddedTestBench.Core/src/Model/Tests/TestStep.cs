using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// Represents a single step of a test case.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class TestStep : ModelBase, ITestStep
    {
        #region Members
        /// <summary>
        /// Never null after construction: both constructors assign it and the setter rejects null,
        /// so IsDirty, Lock and Unlock can dereference it directly.
        /// </summary>
        private ITestStepType stepTypeObject;

        private string displayName = string.Empty;
        private string description = string.Empty;
        private string expectedResultDescription = string.Empty;
        private string comment = string.Empty;
        /// <summary>
        /// Defaults to true, but both constructors overwrite it: the public one sets false and the
        /// copy takes the source's state.
        /// </summary>
        private bool isLocked = true;
        private bool isAbortOnFailure = true;
        private bool isEnabled = true;
        private ObservableCollection<IKey> selectedKeys;
        private bool openDetailWindowOnExecution;

        /// <inheritdoc />
        [DataMember]
        public string DisplayName
        {
            get => displayName;
            set
            {
                // Null is rejected before the whitespace check so that the two cases raise
                // different exception types.
                ArgumentNullException.ThrowIfNull(value);

                // Empty or whitespace-only names such as "" or "   " are refused, which keeps a
                // visible name on every step.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(value));
                }

                SetProperty(ref displayName, value);
            }
        }

        /// <inheritdoc />
        [DataMember]
        public string Description
        {
            get => description;
            set
            {
                ArgumentNullException.ThrowIfNull(value);

                SetProperty(ref description, value);
            }
        }

        /// <inheritdoc />
        [DataMember]
        public string ExpectedResultDescription
        {
            get => expectedResultDescription;
            set
            {
                ArgumentNullException.ThrowIfNull(value);

                SetProperty(ref expectedResultDescription, value);
            }
        }

        /// <inheritdoc />
        [DataMember]
        public string Comment
        {
            get => comment;
            set
            {
                ArgumentNullException.ThrowIfNull(value);

                SetProperty(ref comment, value);
            }
        }

        /// <inheritdoc />
        [DataMember]
        public ITestStepType StepTypeObject
        {
            get => stepTypeObject;
            set
            {
                ArgumentNullException.ThrowIfNull(value);

                SetProperty(ref stepTypeObject, value);
            }
        }

        /// <inheritdoc />
        [DataMember]
        public ITestCase TestCase { get; private set; }

        /// <inheritdoc />
        public bool IsLocked
        {
            get => isLocked;
            // Private so that the step type and this flag only change together, through Lock and
            // Unlock.
            private set
            {
                // Raises the change notification only on an actual change, so repeated Lock calls
                // stay silent.
                if (value != isLocked)
                {
                    isLocked = value;
                    InvokePropertyChanged(nameof(IsLocked));
                }
            }
        }

        /// <inheritdoc />
        [DataMember]
        public bool IsAbortOnFailure
        {
            get => isAbortOnFailure;
            set => SetProperty(ref isAbortOnFailure, value);
        }

        /// <inheritdoc />
        [DataMember]
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                // The parent case is updated after the new value is stored, so it reads the
                // current state of this step.
                SetProperty(ref isEnabled, value);
                // Null-conditional because TestCase is not set by the serializer until its member
                // is read back.
                TestCase?.UpdateOwnEnabledState();
            }
        }

        /// <inheritdoc />
        public override bool IsDirty => StepTypeObject.IsDirty || base.IsDirty;

        /// <summary>
        /// The keys that are hooked to this <see cref="ITestStep"/> instance
        /// </summary>
        [DataMember]
        public ObservableCollection<IKey> SelectedKeys
        {
            get => selectedKeys;
            set => SetProperty(ref selectedKeys, value);
        }

        /// <inheritdoc />
        [DataMember]
        public bool OpenDetailWindowOnExecution
        {
            get => openDetailWindowOnExecution;
            set => SetProperty(ref openDetailWindowOnExecution, value);
        }
        #endregion

        /// <summary>
        /// Initializes an instance of <see cref="TestStep"/>.
        /// </summary>
        /// <param name="testCase">The <see cref="ITestCase"/> this instance belongs to.</param>
        /// <param name="displayName">The specified display name for this <see cref="TestStep"/>.</param>
        public TestStep([DisallowNull] ITestCase testCase, [DisallowNull] string displayName)
        {
            // The name is validated before TestCase is assigned, so an invalid name leaves no
            // half-built instance.
            ArgumentNullException.ThrowIfNull(displayName);

            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException(ExceptionMessages.NameIsEmptyOrContainsOnlyWhiteSpaces, nameof(displayName));
            }

            TestCase = testCase ?? throw new ArgumentNullException(nameof(testCase));

            this.displayName = displayName;

            // A newly created step starts unlocked, overriding the field default of true.
            isLocked = false;

            // Necessary to fulfill the requested guarantee that StepTypeObject will never be null.
            stepTypeObject = new InfoTestStepType(this);

            // Starts empty rather than null, so WriteToXml can enumerate the keys of a new step.
            selectedKeys = new ObservableCollection<IKey>();
            openDetailWindowOnExecution = false;
        }

        /// <summary>
        /// Private constructor to allow for a comfortable deep copy constructor.
        /// </summary>
        /// <param name="formerTestStep">The test step that should be deep copied.</param>
        /// <param name="newTestCase">The new parent for the copy.</param>
        private TestStep(TestStep formerTestStep, ITestCase newTestCase)
        {
            displayName = formerTestStep.displayName;
            description = formerTestStep.description;
            expectedResultDescription = formerTestStep.expectedResultDescription;
            comment = formerTestStep.comment;
            TestCase = newTestCase;
            isLocked = formerTestStep.isLocked;
            isAbortOnFailure = formerTestStep.isAbortOnFailure;
            isEnabled = formerTestStep.isEnabled;
            // The step type is copied with this new step as its parent, so the copy does not point
            // back to the former step.
            stepTypeObject = formerTestStep.stepTypeObject.CreateDeepCopy(this);
            // The collection instance is duplicated, so adding or removing a key on either step
            // does not affect the other. The keys themselves are shared.
            selectedKeys = formerTestStep.selectedKeys == null ? null : new ObservableCollection<IKey>(formerTestStep.selectedKeys);
            openDetailWindowOnExecution = formerTestStep.openDetailWindowOnExecution;
        }

        /// <summary>
        /// Replaces variables in the description with the correct text from the <see cref="StepTypeObject"/> and creates the complete description out of it.
        /// </summary>
        /// <returns>The complete <see cref="Description"/>.</returns>
        private string CreateCompleteDescription()
        {
            // An empty or whitespace-only description is returned unchanged, with nothing to scan.
            if (string.IsNullOrWhiteSpace(description))
            {
                return description;
            }

            StringBuilder result = new StringBuilder();

            var text = description;
            // Group 1 is the whole token and group 2 is the name. \w* also matches an empty name,
            // as in "<!!>", which finds no property and is kept as written.
            Regex regex = new Regex(@"(<!(\w*)!>)");

            // Get all matches of the regex
            MatchCollection matches = regex.Matches(text);
            int lastIndexInOriginalString = 0;

            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    // As we have the complete match expression (<!PropertyName!>) as Value as well as the actual property name as Group, get the actual Group
                    string propertyName = match.Groups[2].Value;

                    // As the next piece of the result string we use the string part that is located in between of the last and the current occurence of the regex
                    var currentIndex = lastIndexInOriginalString;
                    // The slice runs from the end of the previous token up to the start of this
                    // one. The first slice starts at 0.
                    var intermediateContent = text.Substring(currentIndex, match.Index - currentIndex);
                    lastIndexInOriginalString = match.Index + match.Length;
                    result.Append(intermediateContent);

                    // Find the property corresponding to the current match
                    var mappedProperty = stepTypeObject.GetType().GetProperty(propertyName);

                    if (mappedProperty is not null)
                    {
                        // Reflection is run on the runtime type of the step type, so properties of
                        // derived step types can be used in tokens.
                        object? propertyValue = mappedProperty.GetValue(stepTypeObject);

                        if (propertyValue is not null)
                        {
                            result.Append(propertyValue.ToString());
                            // Skips the fallback below, so a token that was resolved is not also
                            // written out literally.
                            continue;
                        }
                    }

                    // Include the match string itself as fallback if property/mapping is not found
                    result.Append(match.Value);
                }
            }

            // Append the remaining piece of the original string
            var lastIndex = lastIndexInOriginalString;
            // Adds the text after the last token, or the whole description when it holds no token.
            result.Append(text[lastIndex..text.Length]);

            return result.ToString();
        }

        /// <inheritdoc />
        protected override void RemoveDirtyStateFromChildElements()
        {
            StepTypeObject.RemoveDirtyState();
        }

        /// <inheritdoc/>
        public void Lock()
        {
            // The step type is locked first, so IsLocked turns true only after the step type has
            // accepted the lock.
            StepTypeObject.Lock();
            IsLocked = true;
        }

        /// <inheritdoc/>
        public void Unlock()
        {
            StepTypeObject.Unlock();
            IsLocked = false;
        }

        /// <inheritdoc />
        public ITestStep CreateDeepCopy(ITestCase parent)
        {
            // The copy needs a real parent. The private copy constructor does not check it.
            ArgumentNullException.ThrowIfNull(parent);

            return new TestStep(this, parent);
        }

        /// <inheritdoc />
        public void WriteToXml([DisallowNull] IExportElementDecider decider,
                               [DisallowNull] ICollection<KeyValuePair<string, string>> parameters,
                               [DisallowNull] IExporter exporter,
                               CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(decider);
            ArgumentNullException.ThrowIfNull(exporter);
            // Cancellation is checked only once here. The entries below pass the token to the
            // exporter individually.
            cancellationToken.ThrowIfCancellationRequested();

            // The order of the entries below sets the order of the exported output.
            exporter.CreateKeyValue(nameof(DisplayName),
                                   DisplayName,
                                   cancellationToken);

            exporter.CreateKeyValue(StringLUT.Export_StepType,
                                   StepTypeObject.GetTestStepTypeName(),
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(Description),
                                   Description,
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(Comment),
                                   Comment,
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(ID),
                                   ID.ToString(),
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(ExpectedResultDescription),
                                   ExpectedResultDescription,
                                   cancellationToken);

            // Booleans are exported as the localized true and false texts, not as the result of
            // bool.ToString().
            exporter.CreateKeyValue(nameof(IsEnabled),
                                   IsEnabled ? StringLUT.TestStep_Export_TextOfBool_True : StringLUT.TestStep_Export_TextOfBool_False,
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(IsAbortOnFailure),
                                   IsAbortOnFailure ? StringLUT.TestStep_Export_TextOfBool_True : StringLUT.TestStep_Export_TextOfBool_False,
                                   cancellationToken);

            exporter.CreateKeyValue(nameof(OpenDetailWindowOnExecution),
                                   OpenDetailWindowOnExecution ? StringLUT.TestStep_Export_TextOfBool_True : StringLUT.TestStep_Export_TextOfBool_False,
                                   cancellationToken);

            //Export of the SelectedKeys
            exporter.StartElement("SelectedKeysTestStep");
            foreach (var key in SelectedKeys)
            {
                exporter.CreateSelfUsedKeysKeyValueCaptionEntries(StringLUT.Export_SelectedTestStepKey,
                                                                 key.Name,
                                                                 key.Identifier,
                                                                 cancellationToken);
            }
            exporter.WriteEndElement();

            //Export of the StepTypeProperties
            exporter.StartElement(StringLUT.Export_TestStepSpecificParameters);
            // The step type writes its own parameters inside the element opened just above. The
            // end element below closes it.
            StepTypeObject.WriteToXml(decider, parameters, exporter, cancellationToken);
            exporter.WriteEndElement();
        }

        public IHardwareType? GetReferencedHardwareType()
        {
            return stepTypeObject.GetReferencedHardwareType();
        }

        /// <summary>
        /// The metadata of the step type, from the step type provider the program registered in
        /// the <see cref="ServiceLocator"/>.
        /// </summary>
        public ITestStepTypeMetadata GetTestStepTypeMetadata()
        {
            return ServiceLocator.Get<ITestStepTypeProvider>().CachedValues.First(metadata => metadata.IsCompatible(stepTypeObject));
        }
    }
}
