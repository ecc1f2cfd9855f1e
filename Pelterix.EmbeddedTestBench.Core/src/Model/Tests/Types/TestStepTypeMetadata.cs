/*
 * Builds step type metadata by reflection from any type that carries TestStepTypeAttribute. The
 * ID, the user-action flag, the name and the description are read from that attribute. The
 * property list is gathered once in the constructor from public properties marked with
 * TestStepPropertyAttribute, taking those of the immediate base type first and then those declared
 * on the type itself. New step types are created through Activator, with the step passed as the
 * only constructor argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    public class TestStepTypeMetadata : TestStepTypeMetadataBase
    {
        /// <summary>
        /// Filled once in the constructor, so Properties returns this same list object on every
        /// read.
        /// </summary>
        private readonly List<ITestStepPropertyMetadata> testStepPropertyMetadataList;

        protected Type TestStepType { get; }

        protected ITestStepTypeAttribute TestStepTypeAttribute { get; }

        public override Guid ID => TestStepTypeAttribute.ID;

        public override bool IsAwaitingUserAction => TestStepTypeAttribute.AwaitsUserAction;

        /// <summary>
        /// The display name is computed from the attribute on each read rather than stored, and the
        /// same holds for Description.
        /// </summary>
        [Localizable(true)]
        public override string DisplayName => TestStepTypeAttribute.LocalizedDisplayName();

        [Localizable(true)]
        public override string Description => TestStepTypeAttribute.LocalizedDescription();

        public override IEnumerable<ITestStepPropertyMetadata> Properties => testStepPropertyMetadataList;

        public TestStepTypeMetadata(Type testStepType)
        {
            TestStepType = testStepType ?? throw new ArgumentNullException(nameof(testStepType));
            // The extension method searches ancestors as well, so the attribute may come from a
            // base class; if none is found, construction fails with ArgumentException.
            TestStepTypeAttribute = testStepType.GetCustomAttribute<TestStepTypeAttribute>()
                ?? throw new ArgumentException(ExceptionMessages.TestStepTypeWithoutAttribute, nameof(testStepType));

            // GetProperties without flags returns the base type's public properties together with
            // those it inherits. When there is no base type, the null result falls through to an
            // empty sequence.
            var baseTypeProperties = testStepType.BaseType?.GetProperties().Where(
                testStepTypeProperty => testStepTypeProperty.IsDefined(typeof(TestStepPropertyAttribute)))
                .Select(testStepTypeProperty => new TestStepPropertyMetadata(testStepTypeProperty))
                   ?? Enumerable.Empty<TestStepPropertyMetadata>();

            // DeclaredOnly keeps inherited properties out of this query, so the base-type query
            // above is the only source of them.
            var properties = testStepType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(
                testStepTypeProperty => testStepTypeProperty.IsDefined(typeof(TestStepPropertyAttribute)))
                .Select(testStepTypeProperty => new TestStepPropertyMetadata(testStepTypeProperty));

            // Both lazy queries run here, and base properties come first in the resulting list.
            testStepPropertyMetadataList = new(baseTypeProperties.Concat(properties));
        }

        /// <summary>
        /// Repeats all the reflection work for the same type; the copy equals the original because
        /// both carry the same attribute ID.
        /// </summary>
        public override ITestStepTypeMetadata CreateDeepCopy() => new TestStepTypeMetadata(TestStepType);

        public override bool IsCompatible(ITestStepType testStepType)
        {
            if (testStepType == null)
            {
                throw new ArgumentNullException(nameof(testStepType));
            }

            // For ordinary (non-COM) types, IsEquivalentTo holds only when the two types are
            // identical, so derived types do not match.
            return TestStepType.IsEquivalentTo(testStepType.GetType());
        }

        /// <summary>
        /// The type needs a public constructor that accepts the step, or Activator throws. The cast
        /// also fails if the created object is not an ITestStepType.
        /// </summary>
        public override ITestStepType CreateTestStepType(ITestStep testStep)
            => (ITestStepType)Activator.CreateInstance(TestStepType, testStep)!;
    }
}
