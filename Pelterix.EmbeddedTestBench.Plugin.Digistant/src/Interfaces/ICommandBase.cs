/*
 * Contract for producing a command's raw bytes for a given hardware instance.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface ICommandBase
    {
        byte[] GetCommandBytes(IDigistantHardwareType digistantHardware);
    }
}
