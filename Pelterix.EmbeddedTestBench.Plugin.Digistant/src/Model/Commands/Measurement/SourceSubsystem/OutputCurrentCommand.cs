/*
 * Sends SOUR:CURR with a space plus the DeviceUnits text of the current. The constructor runs
 * ThrowHelper's unit check and then its range check. An unacceptable current therefore throws
 * while the command is created, before any bytes are produced.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class OutputCurrentCommand : Command
{
    private readonly ElectricCurrent outputCurrent;

    public OutputCurrentCommand(ElectricCurrent outputCurrent) : base("SOUR:CURR")
    {
        ThrowHelper.ThrowOnInvalidCurrentUnit(outputCurrent, nameof(outputCurrent));

        ThrowHelper.ThrowOnTransmissionCurrentOutOfRange(outputCurrent, nameof(outputCurrent));

        this.outputCurrent = outputCurrent;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.outputCurrent));
    }
}
