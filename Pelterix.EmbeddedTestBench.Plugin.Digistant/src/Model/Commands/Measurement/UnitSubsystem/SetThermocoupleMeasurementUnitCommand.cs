/*
 * Sends :UNIT:TEMP:TCO with " C", " F" or " K" for the chosen scale. Unlike the RTD unit command,
 * it has no null or resistance option.
 */
using System;
using System.ComponentModel;

using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.UnitSubsystem;

internal sealed class SetThermocoupleMeasurementUnitCommand : Command
{
    private readonly TemperatureUnit temperatureUnit;

    public SetThermocoupleMeasurementUnitCommand(TemperatureUnit temperatureUnit):base(":UNIT:TEMP:TCO")
    {
        // Rejects every TemperatureUnit except Celsius, Fahrenheit and Kelvin with
        // InvalidEnumArgumentException, so a bad unit fails at construction.
        switch (temperatureUnit)
        {
            case TemperatureUnit.DegreeCelsius:
            case TemperatureUnit.DegreeFahrenheit:
            case TemperatureUnit.Kelvin:
                break;
            default:
                throw new InvalidEnumArgumentException(nameof(temperatureUnit), (int)temperatureUnit, typeof(TemperatureUnit));
        }

        this.temperatureUnit = temperatureUnit;
    }

    private string UnitToString()
    {
        string parameterCommand;
        switch (this.temperatureUnit)
        {
            case TemperatureUnit.DegreeCelsius:
                parameterCommand = " C";
                break;
            case TemperatureUnit.DegreeFahrenheit:
                parameterCommand = " F";
                break;
            case TemperatureUnit.Kelvin:
                parameterCommand = " K";
                break;
            // Not reached for a constructed instance, since the constructor admits only the three
            // handled units and the field is readonly.
            default:
                throw new NotImplementedException();
        }

        return parameterCommand;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(this.UnitToString());
    }
}
