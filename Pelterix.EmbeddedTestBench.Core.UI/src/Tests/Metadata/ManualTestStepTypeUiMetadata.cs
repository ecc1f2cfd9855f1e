using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that asks the tester for a manual confirmation; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class ManualTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public ManualTestStepTypeUiMetadata()
        : base(new ManualTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override ManualTestStepTypeUiMetadata CreateDeepCopy() => new();
}
