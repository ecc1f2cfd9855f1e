/*
 * Turns the bytes received for an enquiry into a typed result.
 */
namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IEnquiryResponseParser<out T>
    {
        T Parse(byte[] receivedBytes);
    }
}
