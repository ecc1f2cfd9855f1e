/*
 * Base for this plugin's step-type metadata that turns a braced GUID string into the fixed ID.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.StepTypes.Metadata
{
    public abstract class KeySightTestStepTypeMetadataBase : TestStepTypeMetadataBase
    {
        public override Guid ID { get; }

        protected KeySightTestStepTypeMetadataBase(string testStepTypeId)
        {
            // The 'B' format accepts only the braced form and throws FormatException otherwise.
            ID = Guid.ParseExact(testStepTypeId, "B");
        }
    }
}
