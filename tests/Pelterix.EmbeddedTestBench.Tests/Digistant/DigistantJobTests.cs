/*
 * Runs the calibrator plugin end to end through DigistantPlan. Each test builds plugin settings
 * objects by reflection, adds transmission and measurement steps, and runs the saved plan. It then
 * checks step states, result texts and the command lines that the device process logged. The
 * transmission test checks what is sent. The measurement test checks, with block check on, what is
 * read back, recorded and validated. The last two tests cover a plan without an open-hardware step
 * and a range error reported by the device.
 */
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Xunit;

namespace Pelterix.EmbeddedTestBench.Tests.Digistant;

/// <summary>
/// The Digistant plugin as the loader loads it, in a plan against the stand-in calibrator (stubs/DigistantStandIn),
/// which measures back what it was last told to source.
/// </summary>
public sealed class DigistantJobTests
{
    [Fact]
    public async Task Transmission_EachFunctionSendsItsCommandsWithTheirValues()
    {
        using var plan = new DigistantPlan(blockCheck: false);
        // Invariant formatting makes decimal and negative values such as -50 give the same text on
        // any thread culture before Q parses them.
        object Celsius(double value) => plan.Q("Temperature", FormattableString.Invariant($"{value} °C"));
        var typeK = plan.E("Model.Enumerations.ThermocoupleModel", "TcTypeK");
        // Arguments bind by position to the plugin type's constructor, so their count, order and
        // types must match it exactly; no argument names are checked.
        plan.Transmit(plan.New("TransmissionSettings.VoltageTransmissionSettings", plan.Q("ElectricPotential", "1.5 V"), false, false, plan.Q("ElectricPotential", "10 V")));
        // 12 mA is expected on the wire as "SOUR:CURR 0.012 A", so the current reaches the device
        // in amperes.
        plan.Transmit(plan.New("TransmissionSettings.CurrentTransmissionSettings", plan.Q("ElectricCurrent", "12 mA"), true, plan.Q("ElectricCurrent", "0 mA")));
        plan.Transmit(plan.New("TransmissionSettings.RtdResistanceSimulationSettings", plan.Q("ElectricResistance", "138.5 Ω"), true, plan.Q("ElectricResistance", "0 Ω"), true, 5));
        plan.Transmit(plan.New("TransmissionSettings.RtdThermometerSimulationSettings", plan.E("Model.Enumerations.RtdType", "Pt100"), false, 1, Celsius(100), true, Celsius(0)));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleSimulationSettings", Celsius(200), typeK));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleSimulationManualReferenceJunctionSettings", Celsius(20), Celsius(210), typeK));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleSimulationExternalReferenceJunctionSettings", Celsius(220), typeK));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleVoltageTransducer4to20mASimulationSettings", Celsius(0), Celsius(400), Celsius(230), typeK));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleVoltageTransducer0to20mASimulationSettings", Celsius(-50), Celsius(350), Celsius(240), typeK));

        var steps = await plan.Run();

        Assert.All(steps, s => Assert.Equal(TestExecutionState.Passed, s.State));
        // Only some of each function's commands are listed. Contains finds each line anywhere in
        // the log, so neither the order nor any extra commands are checked.
        string[] expected =
        {
            "SOUR:VOLT:RANG:AUTO OFF", "SOUR:VOLT:RANG 10 V", "SOUR:VOLT 1.5 V", "SOUR:CURR 0.012 A",
            "SENS:CORR:OFFS 5", "SOUR:RES 138.5 OHM", "CONF:TEMP:FRTD PT100", "SOUR:RES 100 CEL",
            "SOUR:TCO:REFJ TC", "CONF:TEMP:TCO K", "SOUR:TCO 200 CEL", "SOUR:TCO:REFJ TC+RJ-MAN", "SOUR:TCO:REFJ:TMAN 20 CEL",
            "SOUR:TCO:REFJ TC+RJ-AUT", "SOUR:TCO:REFJ TC+4-20MA", "SOUR:TCO:REFJ:TMIN4 0 CEL", "SOUR:TCO:REFJ:TMAX4 400 CEL",
            "SOUR:TCO:REFJ TC+0-20MA", "SOUR:TCO:REFJ:TMIN0 -50 CEL", "SOUR:TCO:REFJ:TMAX0 350 CEL", "SOUR:TCO 240 CEL",
        };
        Assert.All(expected, line => Assert.Contains(line, plan.DeviceLog));
    }

    [Fact]
    public async Task Measurement_EachFunctionMeasuresRecordsAndValidatesWithBlockCheck()
    {
        // DigistantPlan passes blockCheck both to the device process and to the hardware settings,
        // so both ends always use the same setting here.
        using var plan = new DigistantPlan(blockCheck: true);
        object Celsius(double value) => plan.Q("Temperature", FormattableString.Invariant($"{value} °C"));
        var typeK = plan.E("Model.Enumerations.ThermocoupleModel", "TcTypeK");
        var celsius = plan.E("UnitsNet.Units.TemperatureUnit", "DegreeCelsius");
        var pt100 = plan.E("Model.Enumerations.RtdType", "Pt100");
        plan.Transmit(plan.New("TransmissionSettings.VoltageTransmissionSettings", plan.Q("ElectricPotential", "1.5 V"), false, true, plan.Q("ElectricPotential", "0 V")));
        plan.Measure(plan.New("MeasurementSettings.VoltageMeasurementSettings", plan.E("UnitsNet.Units.ElectricPotentialUnit", "Millivolt"),
            plan.New("Validation.ElectricPotentialPercentageValidator", plan.Q("ElectricPotential", "1.5 V"), 1.0, 1.0)));
        plan.Transmit(plan.New("TransmissionSettings.CurrentTransmissionSettings", plan.Q("ElectricCurrent", "12 mA"), true, plan.Q("ElectricCurrent", "0 mA")));
        // Validator closes the generic validator over the UnitsNet ElectricCurrent type. The 12 mA
        // just sourced is above the 11 mA bound, so this second measurement is expected to fail
        // with "above the upper limit".
        plan.Measure(plan.New("MeasurementSettings.CurrentMeasurementSettings", plan.Validator("AbsoluteValuesValidator`1", "ElectricCurrent", plan.Q("ElectricCurrent", "10 mA"), plan.Q("ElectricCurrent", "11 mA"))));
        plan.Transmit(plan.New("TransmissionSettings.RtdResistanceSimulationSettings", plan.Q("ElectricResistance", "138.5 Ω"), true, plan.Q("ElectricResistance", "0 Ω"), false, 1));
        plan.Measure(plan.New("MeasurementSettings.ResistanceMeasurementSettings", false, 1));
        plan.Transmit(plan.New("TransmissionSettings.RtdThermometerSimulationSettings", pt100, false, 1, Celsius(100), true, Celsius(0)));
        plan.Measure(plan.New("MeasurementSettings.RtdTemperatureMeasurementSettings", pt100, false, 1, plan.E("UnitsNet.Units.TemperatureUnit", "Kelvin"),
            plan.New("Validation.TemperaturePercentageValidator", Celsius(100), 1.0, 1.0)));
        plan.Transmit(plan.New("TransmissionSettings.ThermocoupleSimulationSettings", Celsius(200), typeK));
        plan.Measure(plan.New("MeasurementSettings.InternalThermocoupleMeasurementSettings", typeK, celsius));
        // Reads the 200 °C still being sourced in Fahrenheit, with a manual reference of 20 °C.
        // 200 °C is 392 °F, which is checked on measurements[5], and the reference reappears in
        // the log as "SENS:TCO:REFJ:TMAN 20 CEL".
        plan.Measure(plan.New("MeasurementSettings.ManualThermocoupleMeasurementSettings", typeK, plan.E("UnitsNet.Units.TemperatureUnit", "DegreeFahrenheit"), Celsius(20)));
        plan.Measure(plan.New("MeasurementSettings.ExternalThermocoupleMeasurementSettings", typeK, celsius,
            plan.Validator("AbsoluteValuesValidator`1", "Temperature", Celsius(190), Celsius(210))));
        // A reading of 200 °C against a set value of 210 °C is about 4.8 % low, outside the 1.0 /
        // 1.0 tolerances. That gives the "% below the set value" failure checked on
        // measurements[7].
        plan.Measure(plan.New("MeasurementSettings.ThermocoupleVoltageTransducer4to20mAMeasurementSettings", Celsius(0), Celsius(400), typeK, celsius,
            plan.New("Validation.TemperaturePercentageValidator", Celsius(210), 1.0, 1.0)));
        // The window of 150 to 190 °C excludes the 200 °C still being sourced, so this last
        // measurement fails.
        plan.Measure(plan.New("MeasurementSettings.ThermocoupleVoltageTransducer0to20mAMeasurementSettings", Celsius(0), Celsius(400), typeK, celsius,
            plan.Validator("AbsoluteValuesValidator`1", "Temperature", Celsius(150), Celsius(190))));

        var steps = await plan.Run();

        // Steps alternate transmit and measure up to index 8, and indexes 9 to 13 are all
        // measurements, so this picks the nine measurement steps. Adding or reordering a step
        // shifts these indexes.
        var measurements = steps.Where((_, i) => i is 1 or 3 or 5 or 7 or >= 9).ToList();
        Assert.Equal(new[] { TestExecutionState.Passed, TestExecutionState.Failed, TestExecutionState.Passed, TestExecutionState.Passed, TestExecutionState.Passed,
            TestExecutionState.Passed, TestExecutionState.Passed, TestExecutionState.Failed, TestExecutionState.Failed }, measurements.Select(s => s.State));
        // 1.5 V read in millivolts is 1500, shown here with a group separator.
        Assert.Contains("Measured voltage: 1,500 mV", measurements[0].ActualResult);
        Assert.Contains("above the upper limit", measurements[1].ActualResult);
        Assert.Contains("138.5 Ω", measurements[2].ActualResult);
        // 100 °C sourced on the Pt100 and read in kelvin is 100 + 273.15 = 373.15 K.
        Assert.Contains("373.15 K", measurements[3].ActualResult);
        Assert.Contains("392 °F", measurements[5].ActualResult);
        Assert.Contains("% below the set value", measurements[7].ActualResult);
        Assert.Contains("200 °C", measurements[8].ActualResult);
        Assert.Contains("SENS:TCO:REFJ:TMAN 20 CEL", plan.DeviceLog);
        // The nine measurement steps each log FETC? once, so a measurement that fetches twice or
        // not at all changes this count.
        Assert.Equal(9, plan.DeviceLog.Count(l => l == "FETC?"));
    }

    [Fact]
    public async Task CommandsWithoutOpenHardwareStep_OpenThePortThemselves()
    {
        // With no open step, Run skips no leading step, so steps[0] is the transmission itself and
        // the port must be opened by that step.
        using var plan = new DigistantPlan(blockCheck: false, openHardware: false);
        plan.Transmit(plan.New("TransmissionSettings.VoltageTransmissionSettings", plan.Q("ElectricPotential", "1.5 V"), false, false, plan.Q("ElectricPotential", "10 V")));

        var steps = await plan.Run();

        Assert.Equal(TestExecutionState.Passed, steps[0].State);
        Assert.Contains("SOUR:VOLT 1.5 V", plan.DeviceLog);
    }

    [Fact]
    public async Task Transmission_ValueOutsideTheManualRange_ReportsTheDeviceError()
    {
        using var plan = new DigistantPlan(blockCheck: false);
        // abortOnFailure false lets the plan go on to the close step after this step fails. The
        // device refuses 5 V on a 1 V range, and the step's result carries the error text fetched
        // with ":SYST:ERR?".
        plan.Transmit(plan.New("TransmissionSettings.VoltageTransmissionSettings", plan.Q("ElectricPotential", "5 V"), false, false, plan.Q("ElectricPotential", "1 V")), abortOnFailure: false);

        var steps = await plan.Run();

        Assert.Equal(TestExecutionState.Failed, steps[0].State);
        Assert.Contains("Data out of range", steps[0].ActualResult);
        Assert.Contains(":SYST:ERR?", plan.DeviceLog);
    }
}
