using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Model;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Interfaces;

/// <summary>
/// Multiplexer hardware contract: the modules come from ModuleConfiguration and the channels are
/// switched and queried over the COM port named by ComPortName.
/// </summary>
public interface IMuxHardwareType : IHardwareType
{
    Mux34970AModuleConfig ModuleConfiguration { get; set; }

    string ComPortName { get; set; }

    void OpenChannels(IEnumerable<Mux34970AChannel> channels);

    void CloseChannels(IEnumerable<Mux34970AChannel> channels);

    void RequestAndSetChannelStatus(IReadOnlyList<Mux34970AChannel> channels);

    void OpenComPort();

    void CloseComPort();

    IEnumerable<Mux34970AModule> CreateNewModules();
}
