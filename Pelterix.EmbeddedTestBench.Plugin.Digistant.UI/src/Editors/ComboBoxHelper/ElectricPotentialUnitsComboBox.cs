using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using UnitsNet.Units;

/// <summary>
/// Only volt and millivolt are offered; every other ElectricPotentialUnit value has no entry and no
/// localized label here.
/// </summary>
public sealed class ElectricPotentialUnitsComboBox : ComboBoxWithItemsBase<ElectricPotentialUnit>
{
    public ElectricPotentialUnitsComboBox() : base(PossibleElectricPotentialUnits())
    {
    }
    private static IReadOnlyCollection<ComboBoxItem<ElectricPotentialUnit>> PossibleElectricPotentialUnits() => new List<ComboBoxItem<ElectricPotentialUnit>>
    {
        new(ElectricPotentialUnit.Volt, StringLUT.DigistantUnit_Volt),
        new(ElectricPotentialUnit.Millivolt, StringLUT.DigistantUnit_MilliVolt),
    }.AsReadOnly();
}
