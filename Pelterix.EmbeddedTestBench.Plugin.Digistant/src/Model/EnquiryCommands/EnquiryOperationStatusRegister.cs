/*
 * Wraps a parsed OperationStatusRegisters flag value. IsMeasurementValueAvailable uses HasFlag, so
 * it is true whenever that bit is set, whatever other bits are present.
 */
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.StatusRegisters;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class EnquiryOperationStatusRegister
{
    private readonly OperationStatusRegisters statusRegisters;

    public bool IsMeasurementValueAvailable => this.statusRegisters.HasFlag(OperationStatusRegisters.MeasurementValueAvailable);

    public EnquiryOperationStatusRegister(OperationStatusRegisters statusRegisters)
    {
        this.statusRegisters = statusRegisters;
    }
}
