using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using UnitsNet.Units;

/// <summary>
/// Offers only microampere through megaampere; any other ElectricCurrentUnit value has no entry
/// here.
/// </summary>
public sealed class ElectricCurrentComboBox : ComboBoxWithItemsBase<ElectricCurrentUnit>
{
    public ElectricCurrentComboBox() : base(PossibleElectricCurrentUnits())
    {
    }

    /// <summary>
    /// Builds a fresh read-only list per call, so instances never share one list.
    /// </summary>
    private static IReadOnlyCollection<ComboBoxItem<ElectricCurrentUnit>> PossibleElectricCurrentUnits() => new List<ComboBoxItem<ElectricCurrentUnit>>
    {
        new(ElectricCurrentUnit.Microampere, StringLUT.DigistantUnit_MicroAmpere),
        new(ElectricCurrentUnit.Milliampere, StringLUT.DigistantUnit_MilliAmpere),
        new(ElectricCurrentUnit.Ampere, StringLUT.DigistantUnit_Ampere),
        new(ElectricCurrentUnit.Kiloampere, StringLUT.DigistantUnit_KiloAmpere),
        new(ElectricCurrentUnit.Megaampere, StringLUT.DigistantUnit_MegaAmpere),
    }.AsReadOnly();
}
