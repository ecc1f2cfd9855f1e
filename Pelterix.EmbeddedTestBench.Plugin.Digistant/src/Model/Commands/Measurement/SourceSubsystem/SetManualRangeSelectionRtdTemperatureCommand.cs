/*
 * Sends the same SOUR:RES:RANG identifier as the resistance variant, but its parameter is a
 * temperature rendered by DeviceUnits. The constructor applies the temperature unit and range
 * checks, which throw before the value is stored.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetManualRangeSelectionRtdTemperatureCommand : Command
{
    private readonly Temperature temperature;

    public SetManualRangeSelectionRtdTemperatureCommand(Temperature temperature) : base("SOUR:RES:RANG")
    {
        ThrowHelper.ThrowOnInvalidTemperatureUnit(temperature, nameof(temperature));

        ThrowHelper.ThrowOnTemperatureOutOfRange(temperature, nameof(temperature));

        this.temperature = temperature;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.temperature));
    }
}
