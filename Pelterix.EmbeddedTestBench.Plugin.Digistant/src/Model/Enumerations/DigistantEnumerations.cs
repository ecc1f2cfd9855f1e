/*
 * Enumerations for measurement and transmission functions, RTD types, thermocouple models and
 * validation types. Every enum starts at 0, and each later member takes the next integer.
 * Inserting or reordering members therefore changes the numbers of the members after it; for
 * example, Resistance is 8 in both function enums.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations
{
    /// <summary>
    /// Members 2 to 6 are the thermocouple modes that
    /// SetThermocoupleMeasurementReferenceJunctionTypeCommand accepts. Members 0, 1, 7 and 8 are
    /// rejected there.
    /// </summary>
    public enum DigistantMeasurementFunction
    {
        Voltage = 0,
        Current,
        ThermocoupleMeasurementInternalReferenceJunction,
        ThermocoupleMeasurementManualReferenceJunction,
        ThermocoupleMeasurementExternalReferenceJunction,
        ThermocoupleMeasurement4to20mA,
        ThermocoupleMeasurement0to20mA,
        TemperatureRtd,
        Resistance
    }

    /// <summary>
    /// SetThermocoupleTransmissionReferenceJunctionTypeCommand accepts members 2 to 6 and maps them
    /// to text. It rejects Voltage, Current, TemperatureRtd and Resistance.
    /// </summary>
    public enum DigistantTransmissionFunction
    {
        Voltage = 0,
        Current,
        ThermocoupleSimulationWithoutReferenceJunction,
        ThermocoupleSimulationManualReferenceJunction,
        ThermocoupleSimulationExternalReferenceJunction,
        ThermocoupleSimulation4to20mA,
        ThermocoupleSimulation0to20mA,
        TemperatureRtd,
        Resistance
    }

    public enum RtdType
    {
        Pt100 = 0,
        Ni100,
        Pt200,
        Pt500,
        Pt1000
    }

    public enum ThermocoupleModel
    {
        TcTypeR = 0,
        TcTypeS,
        TcTypeB,
        TcTypeJ,
        TcTypeT,
        TcTypeE,
        TcTypeK,
        TcTypeU,
        TcTypeL,
        TcTypeN,
        TcTypeM,
        TcTypeC,
        TcTypeD,
        TcTypeG2
    }

    public enum ValidationType
    {
        None = 0,
        Percentage,
        Absolute
    }
}
