using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.ComponentModel;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// Represents the metadata (regarding a property) of a TestStepType
    /// </summary>
    public class TestStepPropertyMetadata : ITestStepPropertyMetadata
    {
        /// <summary>
        /// Both fields are fixed at construction, so every property below reads from the same
        /// source.
        /// </summary>
        private readonly ITestStepPropertyAttribute testStepPropertyAttribute;
        private readonly PropertyInfo propertyInfo;

        /// <inheritdoc />
        public Type Type => propertyInfo.PropertyType;

        /// <inheritdoc />
        public Guid EditorGuid => testStepPropertyAttribute.EditorGuid;

        /// <inheritdoc />
        public string Name => propertyInfo.Name;

        /// <inheritdoc />
        public bool IsInputProperty => testStepPropertyAttribute.Direction is Enums.Enums.StepPropertyDirection.Input;

        /// <inheritdoc />
        public bool IsOutputProperty => testStepPropertyAttribute.Direction is Enums.Enums.StepPropertyDirection.Output;

        /// <inheritdoc />
        public bool HasDeferredValue => testStepPropertyAttribute.HasDeferredValue;

        /// <inheritdoc />
        [Localizable(true)]
        public string DisplayName => testStepPropertyAttribute.LocalizedDisplayName();

        /// <inheritdoc />
        [Localizable(true)]
        public string Description => testStepPropertyAttribute.LocalizedDescription();

        /// <summary>
        /// Initializes an instance of <see cref="TestStepPropertyMetadata" />.
        /// </summary>
        /// <param name="propertyInfo">The property we want to code the metadata of.</param>
        /// <exception cref="ArgumentNullException">Will be thrown if the argument is null.</exception>
        public TestStepPropertyMetadata(PropertyInfo propertyInfo)
        {
            // The null check runs first, so null gives ArgumentNullException rather than the
            // missing-attribute ArgumentException.
            this.propertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
            // Only properties carrying TestStepPropertyAttribute can be described. Any other
            // property is rejected here.
            testStepPropertyAttribute = propertyInfo?.GetCustomAttribute<TestStepPropertyAttribute>() ?? throw new ArgumentException(ExceptionMessages.TestStepPropertyWithoutAttribute, nameof(propertyInfo));
        }

        /// <inheritdoc />
        public ITestStepPropertyMetadata CreateDeepCopy()
        {
            // The copy is rebuilt from the same PropertyInfo, so the attribute is looked up again
            // rather than shared.
            return new TestStepPropertyMetadata(propertyInfo);
        }
    }
}
