/*
 * Sends SOUR:VOLT:RANG with a space plus the DeviceUnits text of the voltage. The constructor
 * applies only the range-transmission voltage check, with no unit check, and throws on failure
 * before storing the value.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class SetManualRangeSelectionVoltageCommand : Command
{
    private readonly ElectricPotential electricPotential;

    public SetManualRangeSelectionVoltageCommand(ElectricPotential electricPotential) : base("SOUR:VOLT:RANG")
    {
        ThrowHelper.ThrowOnRangeTransmissionVoltageOutOfRange(electricPotential, nameof(electricPotential));

        this.electricPotential = electricPotential;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.electricPotential));
    }
}
