using System;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.StatusRegisters
{
    /// <summary>
    /// Each flag has a bit of its own, so HasFlag tests one bit.
    /// </summary>
    [Flags]
    public enum OperationStatusRegisters
    {
        Calibrating = 0x1,
        Measuring = 0x10,
        MeasurementValueAvailable = 0x100,
        MeasurementPressureValueAvailable = 0x200,
        MeasurementBatteryVoltageValueAvailable = 0x400,
        TareValueAvailable = 0x800
    }
}
