/*
 * Sends SOUR:TCO:REFJ:TMAX4 with a space plus the DeviceUnits text of the temperature.
 * Construction runs the temperature unit check and then the shared temperature range check, so a
 * bad value throws before it is stored and every instance keeps a checked value.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetMaxThermocoupleTemperatureTransmission4to20mACommand : Command
{
    private readonly Temperature maximumTemperature;

    public SetMaxThermocoupleTemperatureTransmission4to20mACommand(Temperature maximumTemperature) : base("SOUR:TCO:REFJ:TMAX4")
    {
        ThrowHelper.ThrowOnInvalidTemperatureUnit(maximumTemperature, nameof(maximumTemperature));

        ThrowHelper.ThrowOnTemperatureOutOfRange(maximumTemperature, nameof(maximumTemperature));

        this.maximumTemperature = maximumTemperature;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.maximumTemperature));
    }
}
