/*
 * Sends SOUR:RES:RANG with a space plus the DeviceUnits text of the resistance. The constructor
 * first checks the resistance unit, then the range-transmission resistance range, and stores the
 * value only when both pass. Otherwise it throws at construction.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetManualRangeSelectionRtdResistanceCommand : Command
{
    private readonly ElectricResistance electricResistance;

    public SetManualRangeSelectionRtdResistanceCommand(ElectricResistance electricResistance) : base("SOUR:RES:RANG")
    {
        ThrowHelper.ThrowOnInvalidResistanceUnit(electricResistance, nameof(electricResistance));

        ThrowHelper.ThrowOnRangeTransmissionResistanceOutOfRange(electricResistance, nameof(electricResistance));

        this.electricResistance = electricResistance;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.electricResistance));
    }
}
