using Pelterix.EmbeddedTestBench.Core.Extensions;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper
{
    /// <summary>
    /// A textbox used to get or set a <see cref="Temperature"/>.
    /// </summary>
    public sealed class NormalTemperatureTextBox
        : QuantityTextBoxBase<Temperature, TemperatureUnit>
    {
        /// <inheritdoc />
        protected override void ThrowOnOutOfRange(Temperature value)
        { ThrowHelper.ThrowOnTemperatureOutOfRange(value); }

        /// <inheritdoc />
        protected override Temperature TransformToNewUnit(Temperature oldValue, TemperatureUnit newUnit)
        { return Helper.Round(oldValue.ToUnit(newUnit), 2); }
    }
}
