/*
 * Sends SOUR:TCO:REFJ:TMAN with a space plus the DeviceUnits text of the temperature. The
 * constructor uses the same unit and range checks as the minimum and maximum thermocouple
 * commands, so all these temperature commands accept the same inputs. A value failing either check
 * throws before the field is assigned.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetReferenceJunctionTemperatureForTransmissionCommand : Command
{
    private readonly Temperature referenceJunctionTemperature;

    public SetReferenceJunctionTemperatureForTransmissionCommand(Temperature referenceJunctionTemperature) : base("SOUR:TCO:REFJ:TMAN")
    {
        ThrowHelper.ThrowOnInvalidTemperatureUnit(referenceJunctionTemperature, nameof(referenceJunctionTemperature));

        ThrowHelper.ThrowOnTemperatureOutOfRange(referenceJunctionTemperature, nameof(referenceJunctionTemperature));

        this.referenceJunctionTemperature = referenceJunctionTemperature;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.referenceJunctionTemperature));
    }
}
