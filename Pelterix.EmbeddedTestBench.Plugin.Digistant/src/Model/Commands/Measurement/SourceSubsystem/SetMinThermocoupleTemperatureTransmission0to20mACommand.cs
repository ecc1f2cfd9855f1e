/*
 * Sends SOUR:TCO:REFJ:TMIN0 with a space plus the DeviceUnits text of the temperature. The
 * constructor checks the unit and then the shared temperature range, so an invalid temperature
 * throws at construction and every created instance holds a checked value.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetMinThermocoupleTemperatureTransmission0to20mACommand : Command
{
    private readonly Temperature minimumTemperature;

    public SetMinThermocoupleTemperatureTransmission0to20mACommand(Temperature minimumTemperature) : base("SOUR:TCO:REFJ:TMIN0")
    {
        ThrowHelper.ThrowOnInvalidTemperatureUnit(minimumTemperature, nameof(minimumTemperature));

        ThrowHelper.ThrowOnTemperatureOutOfRange(minimumTemperature, nameof(minimumTemperature));

        this.minimumTemperature = minimumTemperature;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.minimumTemperature));
    }
}
