/*
 * Abstract base for all step type metadata, where identity is the ID alone. Equals and GetHashCode
 * ignore the name, description, properties and concrete class, so a deep copy equals its original,
 * and two different classes reporting the same ID are treated as the same step type. Subclasses
 * are not awaiting user action unless they override IsAwaitingUserAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types
{
    /// <summary>
    /// Describes a test step type.
    /// </summary>
    public abstract class TestStepTypeMetadataBase : ITestStepTypeMetadata, IEquatable<ITestStepTypeMetadata>
    {
        /// <inheritdoc/>
        public abstract Guid ID
        {
            get;
        }

        /// <inheritdoc/>
        [Localizable(true)]
        public abstract string DisplayName
        {
            get;
        }

        /// <inheritdoc/>
        [Localizable(true)]
        public abstract string Description
        {
            get;
        }

        /// <inheritdoc/>
        public abstract IEnumerable<ITestStepPropertyMetadata> Properties
        {
            get;
        }

        /// <inheritdoc/>
        public abstract ITestStepTypeMetadata CreateDeepCopy();

        /// <inheritdoc/>
        public abstract ITestStepType CreateTestStepType(ITestStep testStep);

        /// <inheritdoc/>
        public abstract bool IsCompatible(ITestStepType testStepType);

        /// <inheritdoc/>
        public virtual bool IsAwaitingUserAction => false;

        /// <summary>
        /// Returns true for any metadata with the same ID, whatever its class.
        /// </summary>
        public bool Equals(ITestStepTypeMetadata? other)
        {
            if (other is null)
            {
                return false;
            }

            return ID.Equals(other.ID);
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // An object that does not implement ITestStepTypeMetadata becomes null here and
            // therefore compares unequal.
            return Equals(obj as ITestStepTypeMetadata);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hashes only the ID to stay consistent with Equals, so these objects work as keys in
            // hash sets and dictionaries.
            return ID.GetHashCode();
        }
    }
}
