using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that shows the content of a file; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class ShowFileContentTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public ShowFileContentTestStepTypeUiMetadata()
        : base(new ShowFileContentTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override ShowFileContentTestStepTypeUiMetadata CreateDeepCopy() => new();
}
