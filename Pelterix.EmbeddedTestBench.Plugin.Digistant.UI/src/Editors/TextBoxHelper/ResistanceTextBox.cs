using Pelterix.EmbeddedTestBench.Core.Extensions;

using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.TextBoxHelper
{
    /// <summary>
    /// A textbox used to get or set a <see cref="ElectricResistance"/>.
    /// </summary>
    public sealed class ResistanceTextBox
        : QuantityTextBoxBase<ElectricResistance, ElectricResistanceUnit>
    {
        /// <inheritdoc />
        protected override void ThrowOnOutOfRange(ElectricResistance value)
        { ThrowHelper.ThrowOnTransmissionResistanceOutOfRange(value); }

        /// <inheritdoc />
        protected override ElectricResistance TransformToNewUnit(ElectricResistance oldValue, ElectricResistanceUnit newUnit)
        { return Helper.Round(oldValue.ToUnit(newUnit)); }
    }
}
