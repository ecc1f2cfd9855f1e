/*
 * Flags enum of operation status bits. TareValueAvailable, 0x401, has the same bits as Calibrating
 * plus MeasurementBatteryVoltageValueAvailable.
 */
using System;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.StatusRegisters
{
    [Flags]
    public enum OperationStatusRegisters
    {
        Calibrating = 0x1,
        Measuring = 0x10,
        MeasurementValueAvailable = 0x100,
        MeasurementPressureValueAvailable = 0x200,
        MeasurementBatteryVoltageValueAvailable = 0x400,
        TareValueAvailable = 0x401
    }
}
