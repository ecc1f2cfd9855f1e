namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    /// <summary>
    /// Marks a frame that is sent to the device without expecting a data reply (settings,
    /// supervisory sequences), as opposed to <see cref="IEnquiryCommand{T}"/>.
    /// </summary>
    public interface ICommand : ICommandBase
    {
    }
}
