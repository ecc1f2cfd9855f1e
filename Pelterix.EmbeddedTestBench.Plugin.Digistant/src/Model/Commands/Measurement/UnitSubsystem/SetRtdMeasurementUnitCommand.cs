/*
 * Sends :UNIT:TEMP:FRTD with a unit letter, or " OHM" when the unit is null. A null unit therefore
 * selects a resistance readout instead of a temperature scale.
 */
using System;
using System.ComponentModel;

using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.UnitSubsystem;

internal sealed class SetRtdMeasurementUnitCommand : Command
{
    private readonly TemperatureUnit? unit;

    public SetRtdMeasurementUnitCommand(TemperatureUnit? unit):base(":UNIT:TEMP:FRTD")
    {
        // Only Celsius, Fahrenheit, Kelvin or null pass; any other TemperatureUnit throws
        // InvalidEnumArgumentException here, before the field is set.
        switch (unit)
        {
            case TemperatureUnit.DegreeCelsius:
            case TemperatureUnit.DegreeFahrenheit:
            case TemperatureUnit.Kelvin:
            case null:
                break;
            default:
                throw new InvalidEnumArgumentException(nameof(unit), (int)unit, typeof(TemperatureUnit));
        }

        this.unit = unit;
    }

    private string UnitToString()
    {
        string parameterCommand;
        switch (unit)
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
            case null:
                parameterCommand = " OHM";
                break;
            // Not reached for any instance, because the constructor already rejected every other
            // value and the field is readonly.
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
