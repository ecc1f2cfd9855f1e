/*
 * Supplies the fixed metadata for CloseHardwareConnectionTestStepType: a constant ID, localized
 * name and description, and one input property of type ObservableHardwareList that is bound to the
 * step type's HardwareList member by name. The metadata also creates step type instances for a
 * given step and accepts a step type only when its runtime type matches exactly.
 */
using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata
{
    /// <summary>
    /// Holds no state, so every instance describes the same step type and compares equal through
    /// the base class's ID-based equality.
    /// </summary>
    internal sealed class CloseHardwareConnectionTestStepTypeMetadata : TestStepTypeMetadataBase
    {
        /// <inheritdoc/>
        public override Guid ID => Guid.Parse(@"{5AED9889-48F0-4525-BB77-95E05F5F39CD}");

        /// <inheritdoc/>
        public override string DisplayName => Resources.StringLUT.Step_CloseHardwareConnection_DisplayName;

        /// <inheritdoc/>
        public override string Description => Resources.StringLUT.Step_CloseHardwareConnection_Description;

        /// <inheritdoc/>
        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            // This is an iterator, so each enumeration builds a new property metadata object
            // instead of returning a cached one.
            get
            {
                // Using nameof ties the property name to HardwareList, so renaming that member
                // keeps this metadata in step with it.
                yield return new SimpleTestStepPropertyMetadata(
                    Enums.Enums.StepPropertyDirection.Input,
                    typeof(ObservableHardwareList),
                    Guid.Parse(@"{229F24AC-D6EA-4F0C-ABBE-02C0508A9BD4}"),
                    nameof(CloseHardwareConnectionTestStepType.HardwareList),
                    false,
                    Resources.StringLUT.Step_Open_Close_HardwareConnection_Property_Hardware_DisplayName,
                    Resources.StringLUT.Step_Open_Close_HardwareConnection_Property_Hardware_Description);
            }
        }

        /// <inheritdoc/>
        public override CloseHardwareConnectionTestStepTypeMetadata CreateDeepCopy()
            => new();

        /// <inheritdoc/>
        public override CloseHardwareConnectionTestStepType CreateTestStepType(ITestStep testStep)
        {
            // The argument is rejected before construction so that a null step fails here rather
            // than inside the step type.
            if (testStep == null)
            {
                throw new ArgumentNullException(nameof(testStep));
            }

            // Returns the concrete type; the override is allowed because C# supports covariant
            // return types.
            return new CloseHardwareConnectionTestStepType(testStep);
        }

        /// <inheritdoc/>
        public override bool IsCompatible(ITestStepType testStepType)
        {
            // A null argument throws instead of returning false, so callers must filter out nulls
            // first.
            if (testStepType == null)
            {
                // Because GetType is compared for equality, an instance of a class derived from
                // CloseHardwareConnectionTestStepType returns false.
                throw new ArgumentNullException(nameof(testStepType));
            }

            // type must be exactly CloseHardwareConnectionTestStepType
            return testStepType.GetType() == typeof(CloseHardwareConnectionTestStepType);
        }
    }
}
