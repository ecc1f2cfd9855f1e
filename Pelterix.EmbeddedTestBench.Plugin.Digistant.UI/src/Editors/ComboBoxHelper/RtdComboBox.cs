using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using Model.Enumerations;

/// <summary>
/// Lists five resistance-thermometer types, each paired with its StringLUT label; an RtdType value
/// not listed here has no entry.
/// </summary>
public sealed class RtdComboBox : ComboBoxWithItemsBase<RtdType>
{
    public RtdComboBox() : base(PossibleRtdTypes())
    {
    }

    private static IReadOnlyCollection<ComboBoxItem<RtdType>> PossibleRtdTypes() => new List<ComboBoxItem<RtdType>>
        {
            new(RtdType.Pt100, StringLUT.RtdType_Pt100),
            new(RtdType.Ni100, StringLUT.RtdType_Ni100),
            new(RtdType.Pt200, StringLUT.RtdType_Pt200),
            new(RtdType.Pt500, StringLUT.RtdType_Pt500),
            new(RtdType.Pt1000, StringLUT.RtdType_Pt1000),
        }.AsReadOnly();
}
