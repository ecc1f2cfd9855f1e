/*
 * Describes the change-mux-channels step type to the test framework: its display name,
 * description, fixed type ID and the two properties it exposes. CreateTestStepType makes new step
 * instances, and IsCompatible matches existing step objects to this metadata. Both properties are
 * declared as inputs: the hardware and the per-module channel states the step applies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes.Metadata
{
    public sealed class ChangeMuxChannelsStepMetadata : KeySightTestStepTypeMetadataBase
    {
        public override string DisplayName => StringLUT.STEP_ChangeMuxChannels_DisplayName;
        public override string Description => StringLUT.STEP_ChangeMuxChannels_Description;

        /// <summary>
        /// This is an iterator, so each enumeration creates new metadata objects. The names come
        /// from nameof, so they stay equal to the property names that GetPropertyDisplayValue
        /// switches on.
        /// </summary>
        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            get
            {
                // This property GUID is a fixed identifier, and GetMuxChannelStatusStepMetadata
                // uses the same one for its hardware property.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                                                                typeof(IMuxHardwareType),
                                                                Guid.ParseExact("{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}", "B"),
                                                                nameof(ChangeMuxChannelsStep.MultiplexerHardware),
                                                                false,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_MuxHardware_DisplayName,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_MuxHardware_Description);

                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                                                                typeof(ObservableCollection<Mux34970AModule>),
                                                                Guid.ParseExact("{2467EA2F-1267-4A6B-97EB-8902B35303EC}", "B"),
                                                                nameof(ChangeMuxChannelsStep.Modules),
                                                                false,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_Banks_DisplayName,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_Banks_Description);
            }
        }

        /// <summary>
        /// The base constructor parses this braced string in 'B' format and stores it as ID.
        /// </summary>
        public ChangeMuxChannelsStepMetadata() : base("{5E5A9EFF-451F-4F7E-A208-F0B956F8DD6C}")
        {

        }

        /// <summary>
        /// There is no state apart from the constant ID, so a new instance serves as the copy.
        /// </summary>
        public override ChangeMuxChannelsStepMetadata CreateDeepCopy() => new();

        public override ChangeMuxChannelsStep CreateTestStepType(ITestStep testStep)
        {
            if (testStep == null)
            {
                throw new ArgumentNullException(nameof(testStep));
            }
            return new ChangeMuxChannelsStep(testStep);
        }

        /// <summary>
        /// Compares exact types, so only a ChangeMuxChannelsStep matches; a null argument throws.
        /// </summary>
        public override bool IsCompatible(ITestStepType testStepType)
        {
            if (testStepType == null)
            {
                throw new ArgumentNullException(nameof(testStepType));
            }
            return testStepType.GetType() == typeof(ChangeMuxChannelsStep);
        }
    }
}
