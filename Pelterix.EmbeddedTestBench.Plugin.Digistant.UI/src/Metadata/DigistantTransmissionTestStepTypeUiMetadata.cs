using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Metadata;

/// <summary>
/// User interface metadata for <see cref="DigistantTransmissionTestStepType"/>.
/// </summary>
internal sealed class DigistantTransmissionTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DigistantTransmissionTestStepTypeUiMetadata"/> class.
    /// </summary>
    public DigistantTransmissionTestStepTypeUiMetadata()
        : base(new DigistantTransmissionTestStepTypeMetadata())
    {
    }

    // <inheritdoc />
    public override DigistantTransmissionTestStepTypeUiMetadata CreateDeepCopy()
    {
        return new DigistantTransmissionTestStepTypeUiMetadata();
    }
}
