/*
 * Describes the DoSampleStep type to the framework: its localized name and description, a fixed
 * identifier passed to the base class, and a factory that creates DoSampleStep instances for a
 * given test step. It also lists the three input properties the step exposes. Their names come
 * from nameof on DoSampleStep members, so they match the names that
 * DoSampleStep.GetPropertyDisplayValue switches on.
 */
using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata
{
    /// <summary>
    /// Provides the step metadata for the step type <see cref="DoSampleStep"/>.
    /// </summary>
    public sealed class DoSampleStepMetadata : SamplePluginTestStepTypeMetadataBase
    {
        /// <inheritdoc />
        public override string DisplayName => StringLUT.STEP_DoSampleStep_DisplayName;

        /// <inheritdoc />
        public override string Description => StringLUT.STEP_DoSampleStep_Description;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoSampleStepMetadata"/>.
        /// </summary>
        public DoSampleStepMetadata() : base("{a1cf2a68-f930-4b47-bcc7-b8751098749b}")
        {
        }

        /// <inheritdoc />
        public override DoSampleStepMetadata CreateDeepCopy()
        {
            // The metadata holds no per-instance state, so a fresh instance serves as a deep copy.
            return new DoSampleStepMetadata();
        }

        /// <inheritdoc />
        public override DoSampleStep CreateTestStepType(ITestStep testStep)
        {
            ArgumentNullException.ThrowIfNull(testStep);

            // The test step is null-checked first, and each call returns a new DoSampleStep with
            // its constructor defaults.
            return new DoSampleStep(testStep);
        }

        /// <inheritdoc />
        public override bool IsCompatible(Core.Interfaces.Tests.Types.ITestStepType testStepType)
        {
            ArgumentNullException.ThrowIfNull(testStepType);

            // Compares exact runtime types, so only an instance whose type is exactly DoSampleStep
            // counts as compatible.
            return testStepType.GetType() == typeof(DoSampleStep);
        }

        /// <summary>
        /// Gets all properties that the Sample <see cref="ITestStepType"/> accepts.
        /// </summary>
        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            // Built with yield return, so each enumeration creates new metadata objects, always in
            // the order hardware, number, text.
            get
            {
                // Each property gets a fixed identifier parsed with format "B", which expects the
                // braced form. A string in any other form would make ParseExact throw
                // FormatException during enumeration.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                                                      typeof(ISampleHardwareType),
                                                      Guid.ParseExact("{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}", "B"), nameof(DoSampleStep.SampleHardware),
                                                      false, StringLUT.STEP_PROP_SampleHardware_DisplayName,
                                                      StringLUT.STEP_PROP_SampleHardware_Description);

                // Declared as int to match the type of DoSampleStep.DoNumber.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                                                      typeof(int), Guid.ParseExact("{2D022A70-B144-45D3-8227-941EDA4159FE}", "B"),
                                                      nameof(DoSampleStep.DoNumber), false,
                                                      StringLUT.DoSampleNumber_DisplayName, StringLUT.STEP_PROP_DoSampleNumber_Description);

                // Declared as string to match DoSampleStep.DemoString, and captioned with the same
                // StringLUT.StuffStrings entry that WriteToXml uses.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                      typeof(string), Guid.ParseExact("{f2fac621-c855-4d1f-957f-5b69c01e7382}", "B"), nameof(DoSampleStep.DemoString), false,
                      StringLUT.StuffStrings, StringLUT.STEP_PROP_StuffStrings_Description);
            }
        }
    }
}
