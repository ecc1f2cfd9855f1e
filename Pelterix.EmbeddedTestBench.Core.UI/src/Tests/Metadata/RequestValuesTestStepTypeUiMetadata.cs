using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that asks the tester for values; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class RequestValuesTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    public RequestValuesTestStepTypeUiMetadata()
        : base(new RequestValuesTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override RequestValuesTestStepTypeUiMetadata CreateDeepCopy() => new();

    /// <summary>
    /// The requested values are shown by the core's detailed results resolver.
    /// </summary>
    protected override Guid? ResultDetailsEditorGuid => Guid.ParseExact(CoreEditorGuids.RequestableValuesResultEditor, "B");
}
