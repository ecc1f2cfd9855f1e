using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Metadata;

/// <summary>
/// User interface metadata for <see cref="DigistantMeasurementTestStepType"/>.
/// </summary>
internal sealed class DigistantMeasurementTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DigistantMeasurementTestStepTypeUiMetadata"/> class.
    /// </summary>
    public DigistantMeasurementTestStepTypeUiMetadata()
        : base(new DigistantMeasurementTestStepTypeMetadata())
    {
    }

    // <inheritdoc />
    public override DigistantMeasurementTestStepTypeUiMetadata CreateDeepCopy()
    {
        // The copy is built through the parameterless constructor, so it gets fresh metadata from
        // that constructor rather than values taken from this instance.
        return new DigistantMeasurementTestStepTypeUiMetadata();
    }
}
