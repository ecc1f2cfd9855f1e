/*
 * Sends SOUR:CURR:RANG with a space plus the DeviceUnits text of the current. The constructor runs
 * the unit check and then the range-transmission current check. These are the same helpers' range
 * variant, not the output-current range check, so a bad value throws during construction.
 */
using UnitsNet;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetManualRangeSelectionCurrentCommand : Command
{
    private readonly ElectricCurrent electricCurrent;

    public SetManualRangeSelectionCurrentCommand(ElectricCurrent electricCurrent) : base("SOUR:CURR:RANG")
    {
        ThrowHelper.ThrowOnInvalidCurrentUnit(electricCurrent, nameof(electricCurrent));

        ThrowHelper.ThrowOnRangeTransmissionCurrentOutOfRange(electricCurrent, nameof(electricCurrent));

        this.electricCurrent = electricCurrent;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.electricCurrent));
    }
}
