/*
 * Metadata for the DoSampleWithDetailStep test step type. It fixes the type's ID through the base
 * constructor, which requires the braced "B" format, and lists two input properties and one output
 * property. It also creates step type instances for a test step and checks whether an existing
 * step type instance belongs to this metadata.
 */
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata
{
    /// <summary>
    /// Defines the metadata of the dosample step type.
    /// </summary>
    public sealed class DoSampleWithDetailStepMetadata : SamplePluginTestStepTypeMetadataBase
    {
        /// <inheritdoc/>
        public override string DisplayName => StringLUT.STEP_DoSampleWithDetailStep_DisplayName;

        /// <inheritdoc/>
        public override string Description => StringLUT.STEP_DoSampleWithDetailStep_Description;

        /// <inheritdoc/>
        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            get
            {
                // Properties are yielded fresh on every enumeration, and each pairs a direction
                // and value type with its own fixed ID, a reference name and localized texts. The
                // three are DoSampleNumber (int input), DemoString (string input) and ResultString
                // (string output).
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(int), Guid.Parse("{2D022A70-B144-45D3-8227-941EDA4159FE}"), "DoSampleNumber", false, StringLUT.DoSampleNumber_DisplayName, StringLUT.STEP_PROP_DoSampleNumber_Description);
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input, typeof(string), Guid.Parse("{7745E0BE-5500-4CA4-B657-5C996914325B}"), "DemoString", false, StringLUT.StuffStrings, StringLUT.STEP_PROP_StuffStrings_Description);
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Output, typeof(string), Guid.Parse("{5929f73b-bfc9-4d70-9fdf-b3dc71b097db}"), "ResultString", false, StringLUT.ResultString, StringLUT.STEP_PROP_ResultString_Description);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoSampleWithDetailStepMetadata"/> class.
        /// </summary>
        public DoSampleWithDetailStepMetadata()
            : base("{b787b3e9-a21a-495a-9102-8b1f8df7a89e}")
        {
        }

        /// <inheritdoc/>
        public override DoSampleWithDetailStepMetadata CreateDeepCopy()
        {
            // The class holds no state beyond its constant ID, so a new instance serves as the
            // copy.
            return new DoSampleWithDetailStepMetadata();
        }

        /// <inheritdoc/>
        public override DoSampleWithDetailStep CreateTestStepType(ITestStep testStep)
        {
            ArgumentNullException.ThrowIfNull(testStep);

            return new DoSampleWithDetailStep(testStep);
        }

        /// <inheritdoc/>
        public override bool IsCompatible(ITestStepType testStepType)
        {
            ArgumentNullException.ThrowIfNull(testStepType);

            // Compares runtime types for exact equality rather than assignability, so only
            // DoSampleWithDetailStep itself matches.
            return testStepType.GetType() == typeof(DoSampleWithDetailStep);
        }
    }
}
