/*
 * A command whose reply is decoded by a parser it supplies.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IEnquiryCommand<out T> : ICommandBase
    {
        public IEnquiryResponseParser<T> GetResponseParser();
    }
}
