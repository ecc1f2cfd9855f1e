/*
 * Describes the digistant measurement step for the provider's assembly scan, which picks it up
 * because it is sealed and derives from TestStepTypeMetadataBase. It carries a fixed type ID and
 * declares two input properties, the hardware and the measurement setting, each with its own fixed
 * GUID. It creates DigistantMeasurementTestStepType instances and accepts only that exact type as
 * compatible.
 */
using Enums = Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;
public sealed class DigistantMeasurementTestStepTypeMetadata : DigistantTestStepTypeMetadataBase
{
    /// <summary>
    /// Braced format is required, since the base constructor parses it with format "B".
    /// </summary>
    private const string TestStepTypeId = "{E173BCC1-F913-47E7-BCF3-54D4C0CD4583}";

    public override string DisplayName => StringLUT.DigistantMeasurementStep_DisplayName;

    public override string Description => StringLUT.DigistantMeasurementStep_Description;

    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // An iterator, so each enumeration builds fresh property metadata objects.
        get
        {
            // The property name comes from nameof on IDigistantTestStepType, keeping it in step
            // with the names that step types compare against.
            yield return new SimpleTestStepPropertyMetadata(Enums.StepPropertyDirection.Input, typeof(IDigistantHardwareType), Guid.ParseExact("{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}", "B"),
                                                            nameof(IDigistantTestStepType.DigistantHardware),
                                                            false,
                                                            StringLUT.PropertyDigistantHardware_DisplayName,
                                                            StringLUT.PropertyDigistantHardware_Description);

            yield return new SimpleTestStepPropertyMetadata(Enums.StepPropertyDirection.Input, typeof(IDigistantMeasurementSetting), Guid.ParseExact("{A3572413-2982-45E2-A20F-347BD6A7F906}", "B"),
                                                            nameof(IDigistantTestStepType.DigistantMeasurementSetting),
                                                            false,
                                                            StringLUT.PropertyMeasurementSettings_DisplayName,
                                                            StringLUT.PropertyMeasurementSettings_Description);
        }
    }

    public DigistantMeasurementTestStepTypeMetadata() : base(TestStepTypeId)
    {
    }

    /// <summary>
    /// A plain new instance suffices as a copy because the only state is the constant ID.
    /// </summary>
    public override DigistantMeasurementTestStepTypeMetadata CreateDeepCopy() => new();

    public override DigistantMeasurementTestStepType CreateTestStepType(ITestStep testStep)
    {
        ArgumentNullException.ThrowIfNull(testStep);

        // The new step type starts with its own defaults; no property values are carried over from
        // this metadata.
        return new DigistantMeasurementTestStepType(testStep);
    }

    public override bool IsCompatible(ITestStepType testStepType)
    {
        ArgumentNullException.ThrowIfNull(testStepType);

        // We only support DigistantMeasurementTestStepType only (api compatibility level 0)!
        return testStepType.GetType() == typeof(DigistantMeasurementTestStepType);
    }
}
