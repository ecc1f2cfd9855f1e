using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that waits for a time; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class WaitTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public WaitTestStepTypeUiMetadata()
        : base(new WaitTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override WaitTestStepTypeUiMetadata CreateDeepCopy() => new();
}
