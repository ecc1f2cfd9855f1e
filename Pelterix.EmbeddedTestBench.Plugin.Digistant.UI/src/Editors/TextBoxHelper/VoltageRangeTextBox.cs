using Pelterix.EmbeddedTestBench.Core.Extensions;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper
{
    /// <summary>
    /// A textbox used to get or set a <see cref="ElectricPotential"/>.
    /// </summary>
    public sealed class VoltageRangeTextBox
        : QuantityTextBoxBase<ElectricPotential, ElectricPotentialUnit>
    {
        /// <inheritdoc />
        protected override void ThrowOnOutOfRange(ElectricPotential value)
        { ThrowHelper.ThrowOnRangeTransmissionVoltageOutOfRange(value); }

        /// <inheritdoc />
        protected override ElectricPotential TransformToNewUnit(ElectricPotential oldValue, ElectricPotentialUnit newUnit)
        { return Helper.Round(oldValue.ToUnit(newUnit)); }
    }
}
