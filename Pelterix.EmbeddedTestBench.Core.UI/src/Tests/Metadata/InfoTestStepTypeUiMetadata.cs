using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that shows an information; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class InfoTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public InfoTestStepTypeUiMetadata()
        : base(new InfoTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override InfoTestStepTypeUiMetadata CreateDeepCopy() => new();
}
