/*
 * Holds one measured quantity of type T, restricted to IQuantity. The value is set only by the
 * constructor.
 */
using UnitsNet;

using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.EnquiryCommands;

public sealed class MeasurementResultResponse<T> : IMeasurementResultResponse<T> where T : IQuantity
{
    public T MeasuredValue
    {
        get; private set;
    }

    public MeasurementResultResponse(T measuredValue)
    {
        this.MeasuredValue = measuredValue;
    }
}
