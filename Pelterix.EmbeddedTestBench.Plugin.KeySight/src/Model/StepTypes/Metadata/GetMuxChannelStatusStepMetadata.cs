/*
 * Describes the get-mux-channel-status step type: its display name, description, fixed type ID and
 * two properties. The hardware is declared as an input and the channel modules as an output. Steps
 * created here start without hardware, so they have no modules until hardware is assigned.
 * IsCompatible accepts only the exact step type.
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
    public sealed class GetMuxChannelStatusStepMetadata : KeySightTestStepTypeMetadataBase
    {
        public override string DisplayName => StringLUT.STEP_GetMuxChannelStatusStep_DisplayName;
        public override string Description => StringLUT.STEP_GetMuxChannelStatusStep_Description;

        public override IEnumerable<ITestStepPropertyMetadata> Properties
        {
            get
            {
                // Same GUID and property name as the change step's hardware property, but with
                // this step's own display texts.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Input,
                                                                typeof(IMuxHardwareType),
                                                                Guid.ParseExact("{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}", "B"),
                                                                nameof(GetMuxChannelStatusStep.MultiplexerHardware),
                                                                false,
                                                                StringLUT.STEP_PROP_GetMuxChannelStatusStep_MuxHardware_DisplayName,
                                                                StringLUT.STEP_PROP_GetMuxChannelStatusStep_MuxHardware_Description);

                // Declared as Output, unlike the change step, where the same property is an input.
                // The name comes from ChangeMuxChannelsStep.Modules, which produces the same
                // string 'Modules'. The GUID and display texts are also shared with the change
                // step's module property.
                yield return new SimpleTestStepPropertyMetadata(StepPropertyDirection.Output,
                                                                typeof(ObservableCollection<Mux34970AModule>),
                                                                Guid.ParseExact("{2467EA2F-1267-4A6B-97EB-8902B35303EC}", "B"),
                                                                nameof(ChangeMuxChannelsStep.Modules),
                                                                false,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_Banks_DisplayName,
                                                                StringLUT.STEP_PROP_ChangeMuxChannels_Banks_Description);
            }
        }

        /// <summary>
        /// This step-type ID differs from the change step's, so the two types stay distinct.
        /// </summary>
        public GetMuxChannelStatusStepMetadata() : base("{71B0885A-673B-4F52-BD83-42CF8B1077AE}")
        {

        }

        public override GetMuxChannelStatusStepMetadata CreateDeepCopy() => new();

        public override GetMuxChannelStatusStep CreateTestStepType(ITestStep testStep)
        {
            if (testStep == null)
            {
                throw new ArgumentNullException(nameof(testStep));
            }
            // Uses the constructor without hardware, so Modules stays empty until
            // MultiplexerHardware is set.
            return new GetMuxChannelStatusStep(testStep);
        }

        public override bool IsCompatible(ITestStepType testStepType)
        {
            if (testStepType == null)
            {
                throw new ArgumentNullException(nameof(testStepType));
            }
            // Exact type match; a null argument throws before the comparison.
            return testStepType.GetType() == typeof(GetMuxChannelStatusStep);
        }
    }
}
