using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that closes hardware connections; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class CloseHardwareConnectionTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public CloseHardwareConnectionTestStepTypeUiMetadata()
        : base(new CloseHardwareConnectionTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override CloseHardwareConnectionTestStepTypeUiMetadata CreateDeepCopy() => new();
}
