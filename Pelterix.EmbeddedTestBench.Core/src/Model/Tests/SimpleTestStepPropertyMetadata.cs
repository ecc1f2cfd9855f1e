using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using System;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// Property metadata given by value, for step types described by hand-written metadata classes
    /// instead of attributes. The id given is the GUID of the editor for the property.
    /// </summary>
    public class SimpleTestStepPropertyMetadata : ITestStepPropertyMetadata
    {
        private readonly StepPropertyDirection direction;

        /// <inheritdoc />
        public Type Type { get; }

        /// <inheritdoc />
        public Guid EditorGuid { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public bool IsInputProperty => direction is StepPropertyDirection.Input;

        /// <inheritdoc />
        public bool IsOutputProperty => direction is StepPropertyDirection.Output;

        /// <inheritdoc />
        public bool HasDeferredValue => false;

        /// <summary>
        /// Whether the property is set through the constructor of the step type.
        /// </summary>
        public bool IncludeInConst { get; }

        /// <inheritdoc />
        [Localizable(true)]
        public string DisplayName { get; }

        /// <inheritdoc />
        [Localizable(true)]
        public string Description { get; }

        public SimpleTestStepPropertyMetadata(StepPropertyDirection direction, Type propertyType, Guid id, string name,
            bool includeInConst, string displayName, string description)
        {
            this.direction = direction;
            Type = propertyType ?? throw new ArgumentNullException(nameof(propertyType));
            EditorGuid = id;
            Name = name ?? throw new ArgumentNullException(nameof(name));
            IncludeInConst = includeInConst;
            DisplayName = displayName;
            Description = description;
        }

        /// <inheritdoc />
        public ITestStepPropertyMetadata CreateDeepCopy()
            => new SimpleTestStepPropertyMetadata(direction, Type, EditorGuid, Name, IncludeInConst, DisplayName, Description);
    }
}
