using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using UnitsNet.Units;

/// <summary>
/// Offers only microohm through megaohm; other ElectricResistanceUnit values have no entry here.
/// </summary>
public sealed class ElectricResistanceComboBox : ComboBoxWithItemsBase<ElectricResistanceUnit>
{
    public ElectricResistanceComboBox() : base(PossibleElectricResistanceUnits())
    {
    }

    /// <summary>
    /// Public, so other code can reuse this list; each call returns a new read-only copy.
    /// </summary>
    public static IReadOnlyCollection<ComboBoxItem<ElectricResistanceUnit>> PossibleElectricResistanceUnits() => new List<ComboBoxItem<ElectricResistanceUnit>>
    {
        new(ElectricResistanceUnit.Microohm, StringLUT.DigistantUnit_MicroOhm),
        new(ElectricResistanceUnit.Milliohm, StringLUT.DigistantUnit_MilliOhm),
        new(ElectricResistanceUnit.Ohm, StringLUT.DigistantUnit_Ohm),
        new(ElectricResistanceUnit.Kiloohm, StringLUT.DigistantUnit_KiloOhm),
        new(ElectricResistanceUnit.Megaohm, StringLUT.DigistantUnit_Megaohm),
    }.AsReadOnly();
}
