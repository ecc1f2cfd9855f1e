/*
 * Sends FETC? with a parser supplied by the caller, so whoever builds the command chooses the
 * quantity type T and how the reply is decoded.
 */
using UnitsNet;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

internal sealed class RequestMeasurementValueCommand<T> : EnquiryCommandBase<IMeasurementResultResponse<T>> where T : IQuantity
{
    public RequestMeasurementValueCommand(IEnquiryResponseParser<IMeasurementResultResponse<T>> responseParser) : base("FETC?", responseParser)
    {
    }
}
