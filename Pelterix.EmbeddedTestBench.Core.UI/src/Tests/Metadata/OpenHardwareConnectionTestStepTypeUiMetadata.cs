using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that opens hardware connections; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class OpenHardwareConnectionTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public OpenHardwareConnectionTestStepTypeUiMetadata()
        : base(new OpenHardwareConnectionTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override OpenHardwareConnectionTestStepTypeUiMetadata CreateDeepCopy() => new();
}
