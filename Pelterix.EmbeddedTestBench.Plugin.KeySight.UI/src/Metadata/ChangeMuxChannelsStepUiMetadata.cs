using Pelterix.EmbeddedTestBench.Core.UI.Tests;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Metadata
{
    /// <summary>
    /// UI metadata for the <see cref="Model.StepTypes.ChangeMuxChannelsStep"/>.
    /// </summary>
    internal sealed class ChangeMuxChannelsStepUiMetadata : TestStepTypeUiMetadataBase
    {
        /// <summary>
        /// All metadata comes from the model's step metadata. A deep copy is therefore just a fresh
        /// instance.
        /// </summary>
        public ChangeMuxChannelsStepUiMetadata()
            : base(new Model.StepTypes.Metadata.ChangeMuxChannelsStepMetadata())
        { }

        /// <inheritdoc/>
        public override ChangeMuxChannelsStepUiMetadata CreateDeepCopy() => new ChangeMuxChannelsStepUiMetadata();
    }
}
