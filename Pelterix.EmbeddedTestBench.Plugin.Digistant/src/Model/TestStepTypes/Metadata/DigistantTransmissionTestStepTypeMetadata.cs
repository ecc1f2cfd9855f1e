/*
 * Describes the Digistant transmission test step type to the host. It supplies the display texts
 * and two input properties, one for the hardware and one for the transmission setting. It also
 * creates the step type for a given test step and judges compatibility by exact runtime type. The
 * fixed id is handed to the base constructor.
 */
using Enums = Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TestStepTypes.Metadata;
/// <summary>
/// Metadata for the transmission step; the provider finds the step class by dropping "Metadata"
/// from this class name.
/// </summary>
public sealed class DigistantTransmissionTestStepTypeMetadata : DigistantTestStepTypeMetadataBase
{
    private const string TestStepTypeId = "{3D1F6A52-8E0B-4C7A-9B61-2F4E5C8D7A19}";

    public override string DisplayName => StringLUT.DigistantTransmissionStep_DisplayName;

    public override string Description => StringLUT.DigistantTransmissionStep_Description;

    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        get
        {
            // The GUID strings are parsed with format "B", which needs the braced form; a
            // malformed string throws FormatException when the sequence is enumerated. Since
            // Properties yields lazily, each read builds new metadata objects.
            yield return new SimpleTestStepPropertyMetadata(Enums.StepPropertyDirection.Input, typeof(IDigistantHardwareType), Guid.ParseExact("{6EC69E7A-0FBF-4BE8-BE83-FD76A7DA5BBF}", "B"),
                                                            nameof(IDigistantTestStepType.DigistantHardware),
                                                            false,
                                                            StringLUT.PropertyDigistantHardware_DisplayName,
                                                            StringLUT.PropertyDigistantHardware_Description);

            yield return new SimpleTestStepPropertyMetadata(Enums.StepPropertyDirection.Input, typeof(IDigistantTransmissionSetting), Guid.ParseExact(DigistantEditorGuids.TransmissionEditor, "B"),
                                                            nameof(IDigistantTestStepType.DigistantTransmissionSetting),
                                                            false,
                                                            StringLUT.PropertyTransmissionSettings_DisplayName,
                                                            StringLUT.PropertyTransmissionSettings_Description);
        }
    }

    public DigistantTransmissionTestStepTypeMetadata() : base(TestStepTypeId)
    {
    }

    /// <summary>
    /// The class holds no instance state, so a fresh instance is a full copy.
    /// </summary>
    public override DigistantTransmissionTestStepTypeMetadata CreateDeepCopy() => new();

    public override DigistantTransmissionTestStepType CreateTestStepType(ITestStep testStep)
    {
        ArgumentNullException.ThrowIfNull(testStep);

        return new DigistantTransmissionTestStepType(testStep);
    }

    public override bool IsCompatible(ITestStepType testStepType)
    {
        ArgumentNullException.ThrowIfNull(testStepType);

        // This is an exact type comparison, so an instance of a type derived from
        // DigistantTransmissionTestStepType would not count as compatible.
        return testStepType.GetType() == typeof(DigistantTransmissionTestStepType);
    }
}
