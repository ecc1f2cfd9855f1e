/*
 * A parser that never reads the response bytes and always returns a measurement result holding
 * default(T), for callers that need an IEnquiryResponseParser where no measured value is to be
 * decoded.
 */
#region Using Directives

#region

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

using UnitsNet;

#endregion

#endregion

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings.Helper
{
    internal sealed class EmptyMeasurementParser<T> : IEnquiryResponseParser<IMeasurementResultResponse<T>> where T : IQuantity
    {
        #region Constructors and Destructors

        public EmptyMeasurementParser()
        { }

        #endregion

        #region Public Methods and Operators

        public IMeasurementResultResponse<T> Parse(byte[] bytes)
        {
            return new MeasurementResultResponse<T>(default(T));
        }

        #endregion
    }
}
