/*
 * Exposes a measured value as a UnitsNet quantity, covariant in its type.
 */
using UnitsNet;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces
{
    public interface IMeasurementResultResponse<out T> where T : IQuantity
    {
        #region Properties

        T MeasuredValue { get; }

        #endregion
    }
}
