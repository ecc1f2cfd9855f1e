/*
 * Extends the core hardware type with the group and user addresses a device is reached by and a
 * block-check flag. It also adds asynchronous methods that send one command, several commands, or
 * an enquiry returning a typed result, each with a retry limit.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IDigistantHardwareType : IHardwareType
    {
        #region Properties

        int GroupAddress { get; }
        int UserAddress { get; }
        bool BlockCheck { get; }

        #endregion

        #region Methods

        Task SendCommand(ICommand command, int maximumRetries);
        Task SendCommands(IEnumerable<ICommand> commands, int maximumRetries);
        Task<T> SendEnquiryCommand<T>(IEnquiryCommand<T> enquiryCommand, int maximumRetries);

        #endregion
    }
}
