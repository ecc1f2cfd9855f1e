namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    /// <summary>
    /// Names the properties of the Digistant test steps; the step metadata refers to them by name.
    /// </summary>
    public interface IDigistantTestStepType
    {
        IDigistantHardwareType? DigistantHardware { get; }

        IDigistantMeasurementSetting? DigistantMeasurementSetting { get; }

        IDigistantTransmissionSetting DigistantTransmissionSetting { get; }
    }
}
