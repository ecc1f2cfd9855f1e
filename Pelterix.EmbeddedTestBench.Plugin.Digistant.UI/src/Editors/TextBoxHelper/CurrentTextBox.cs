using Pelterix.EmbeddedTestBench.Core.Extensions;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper
{
    /// <summary>
    /// A textbox used to get or set a <see cref="ElectricCurrent"/>.
    /// </summary>
    public sealed class CurrentTextBox
        : QuantityTextBoxBase<ElectricCurrent, ElectricCurrentUnit>
    {
        /// <inheritdoc />
        protected override void ThrowOnOutOfRange(ElectricCurrent value)
        { ThrowHelper.ThrowOnTransmissionCurrentOutOfRange(value); }

        /// <inheritdoc />
        protected override ElectricCurrent TransformToNewUnit(ElectricCurrent oldValue, ElectricCurrentUnit newUnit)
        { return Helper.Round(oldValue.ToUnit(newUnit)); }
    }
}
