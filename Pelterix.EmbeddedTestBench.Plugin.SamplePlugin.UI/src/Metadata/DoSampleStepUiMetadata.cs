using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Metadata;

/// <summary>
/// The UI metadata associated with the <see cref="DoSampleStepMetadata" />.
/// </summary>
internal sealed class DoSampleStepUiMetadata : TestStepTypeUiMetadataBase
{
    public DoSampleStepUiMetadata() : base(new DoSampleStepMetadata())
    {
    }

    /// <inheritdoc />
    public override DoSampleStepUiMetadata CreateDeepCopy() => new();
}
