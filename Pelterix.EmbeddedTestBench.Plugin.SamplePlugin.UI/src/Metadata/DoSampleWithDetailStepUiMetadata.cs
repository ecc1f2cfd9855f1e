using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Metadata;

/// <summary>
/// The UI metadata associated with the <see cref="DoSampleWithDetailStepMetadata" />: its result is
/// shown in the <see cref="Controls.DetailViews.StringResultEditor" />.
/// </summary>
internal sealed class DoSampleWithDetailStepUiMetadata : TestStepTypeUiMetadataBase
{
    public DoSampleWithDetailStepUiMetadata() : base(new DoSampleWithDetailStepMetadata())
    {
    }

    /// <inheritdoc />
    protected override Guid? ResultDetailsEditorGuid => Guid.ParseExact(SamplePluginEditorGuids.SimpleStringResultEditor, "B");

    /// <inheritdoc />
    public override DoSampleWithDetailStepUiMetadata CreateDeepCopy() => new();
}
