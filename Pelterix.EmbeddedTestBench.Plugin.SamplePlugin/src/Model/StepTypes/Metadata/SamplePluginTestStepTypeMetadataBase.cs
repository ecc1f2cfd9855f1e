using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata
{
    /// <summary>
    /// Defines the base metadata of sample plugin test step types.
    /// </summary>
    public abstract class SamplePluginTestStepTypeMetadataBase : TestStepTypeMetadataBase
    {
        /// <inheritdoc/>
        public override Guid ID { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SamplePluginTestStepTypeMetadataBase"/> class.
        /// </summary>
        /// <param name="testStepTypeId">The test step type identifier.</param>
        protected SamplePluginTestStepTypeMetadataBase(string testStepTypeId)
        {
            // The "B" format only accepts the braced form, for example
            // "{b787b3e9-a21a-495a-9102-8b1f8df7a89e}"; a bare or dashed-only string throws
            // FormatException at construction.
            ID = Guid.ParseExact(testStepTypeId, "B");
        }
    }
}
