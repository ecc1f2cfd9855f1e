/*
 * Describes ExecuteAppTestStepType to the rest of the model with a constant ID, a localized name
 * and description, and three input properties bound by name to AppName, Arguments and
 * ExpectedExitCode. It also creates the step type for a given step and checks compatibility by
 * exact runtime type. The class holds no state, so a deep copy is simply a new instance.
 */
using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata
{
    /// <summary>
    /// Equality with other metadata comes from the base class and uses only the ID, so any two
    /// instances of this class are equal.
    /// </summary>
    internal sealed class ExecuteAppTestStepTypeMetadata : TestStepTypeMetadataBase
    {
        /// <inheritdoc/>
        public override Guid ID => Guid.Parse(@"{bd2a2bad-9e65-4e86-801a-4b5dd2219359}");

        /// <inheritdoc/>
        public override string DisplayName => Resources.StringLUT.ExecuteAppStep_DisplayName;

        /// <inheritdoc/>
        public override string Description => Resources.StringLUT.ExecuteAppStep_Description;

        /// <inheritdoc/>
        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            // Each enumeration yields three fresh objects in the same fixed order: AppName, then
            // Arguments, then ExpectedExitCode.
            get
            {
                // AppName and Arguments are both described as string inputs, so any consumer
                // handles them as plain text.
                yield return new SimpleTestStepPropertyMetadata(
                    Enums.Enums.StepPropertyDirection.Input,
                    typeof(string),
                    Guid.Parse(@"{56b0d972-e368-47d7-878d-d39bdd807b9b}"),
                    nameof(ExecuteAppTestStepType.AppName),
                    false,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_AppName_DisplayName,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_AppName_Description);
                // The Arguments property is listed separately from AppName, which means a caller
                // reads the program and its arguments through two distinct property names.
                yield return new SimpleTestStepPropertyMetadata(
                    Enums.Enums.StepPropertyDirection.Input,
                    typeof(string),
                    Guid.Parse(@"{7745E0BE-5500-4CA4-B657-5C996914325B}"),
                    nameof(ExecuteAppTestStepType.Arguments),
                    false,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_Arguments_DisplayName,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_Arguments_Description);
                // Declaring int? allows the expected exit code to be left unset; a value such as 0
                // is stored only when one is given.
                yield return new SimpleTestStepPropertyMetadata(
                    Enums.Enums.StepPropertyDirection.Input,
                    typeof(int?),
                    Guid.Parse(@"{2D022A70-B144-45D3-8227-941EDA4159FE}"),
                    nameof(ExecuteAppTestStepType.ExpectedExitCode),
                    false,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_ExpectedExitCode_DisplayName,
                    Resources.StringLUT.Step_ExecuteAppStep_Property_ExpectedExitCode_Description);
            }
        }

        /// <inheritdoc/>
        public override ExecuteAppTestStepTypeMetadata CreateDeepCopy() => new();

        /// <inheritdoc/>
        public override ExecuteAppTestStepType CreateTestStepType(ITestStep testStep)
        {
            // Behaves like the explicit null check in the other metadata classes and throws
            // ArgumentNullException carrying the parameter name.
            ArgumentNullException.ThrowIfNull(testStep);

            // Each call builds a new step type bound to the given step, and nothing is cached
            // between calls.
            return new ExecuteAppTestStepType(testStep);
        }

        /// <inheritdoc/>
        public override bool IsCompatible(ITestStepType testStepType)
        {
            // Throws on null rather than returning false. Because the check compares exact types,
            // derived classes are rejected.
            ArgumentNullException.ThrowIfNull(testStepType);

            // type must be exactly ExecuteAppTestStepType
            return testStepType.GetType() == typeof(ExecuteAppTestStepType);
        }
    }
}
