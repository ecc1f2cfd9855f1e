using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that runs a program; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class ExecuteAppTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public ExecuteAppTestStepTypeUiMetadata()
        : base(new ExecuteAppTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override ExecuteAppTestStepTypeUiMetadata CreateDeepCopy() => new();
}
