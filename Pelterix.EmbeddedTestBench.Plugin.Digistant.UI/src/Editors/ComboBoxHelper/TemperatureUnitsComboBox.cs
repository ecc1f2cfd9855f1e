using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using UnitsNet.Units;

/// <summary>
/// Offers Celsius, Fahrenheit and Kelvin only; other TemperatureUnit values have no entry here.
/// </summary>
public sealed class TemperatureUnitsComboBox : ComboBoxWithItemsBase<TemperatureUnit>
{
    public TemperatureUnitsComboBox() : base(PossibleTemperatureUnits())
    {
    }
    /// <summary>
    /// Each call builds a new read-only list, so instances never share entries.
    /// </summary>
    private static IReadOnlyCollection<ComboBoxItem<TemperatureUnit>> PossibleTemperatureUnits() => new List<ComboBoxItem<TemperatureUnit>>
        {
            new(TemperatureUnit.DegreeCelsius, StringLUT.DigistantUnit_Celsius),
            new(TemperatureUnit.DegreeFahrenheit, StringLUT.DigistantUnit_Fahrenheit),
            new(TemperatureUnit.Kelvin, StringLUT.DigistantUnit_Kelvin),
        }.AsReadOnly();
}
