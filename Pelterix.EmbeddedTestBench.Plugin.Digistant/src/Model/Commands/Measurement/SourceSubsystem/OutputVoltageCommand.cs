/*
 * Sends SOUR:VOLT with a space plus the DeviceUnits text of the voltage. The constructor runs only
 * ThrowHelper's range check, with no separate unit check, and throws before the value is stored.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UnitConversions;
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Commands.Measurement.SourceSubsystem;

internal sealed class OutputVoltageCommand : Command
{
    private readonly ElectricPotential outputVoltage;

    public OutputVoltageCommand(ElectricPotential outputVoltage) : base("SOUR:VOLT")
    {
        ThrowHelper.ThrowOnTransmissionVoltageOutOfRange(outputVoltage, nameof(outputVoltage));

        this.outputVoltage = outputVoltage;
    }

    protected override byte[] ParameterBytes()
    {
        return ToAsciiBytes(" " + DeviceUnits.ToDeviceText(this.outputVoltage));
    }
}
