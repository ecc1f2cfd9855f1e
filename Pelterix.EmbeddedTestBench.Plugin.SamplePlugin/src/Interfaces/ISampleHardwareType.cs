using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;

/// <summary>
/// Serial-port hardware contract; the port is named by ComPortName and written as text.
/// </summary>
public interface ISampleHardwareType : IHardwareType
{
    string ComPortName { get; set; }

    void OpenComPort();

    void CloseComPort();

    void WriteData(string data);
}
