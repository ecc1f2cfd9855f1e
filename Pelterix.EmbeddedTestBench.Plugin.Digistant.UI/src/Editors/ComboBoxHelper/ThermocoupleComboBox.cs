using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using Model.Enumerations;

/// <summary>
/// Offers fourteen thermocouple models, type B through type U; a ThermocoupleModel value missing
/// from this list has no entry or label here.
/// </summary>
public sealed class ThermocoupleComboBox : ComboBoxWithItemsBase<ThermocoupleModel>
{
    public ThermocoupleComboBox() : base(PossibleThermocoupleItems())
    {
    }

    /// <summary>
    /// Each entry pairs a model with its own StringLUT key; to offer a new model, add a line here
    /// and a matching StringLUT resource.
    /// </summary>
    private static IReadOnlyCollection<ComboBoxItem<ThermocoupleModel>> PossibleThermocoupleItems() => new List<ComboBoxItem<ThermocoupleModel>>
        {
            new(ThermocoupleModel.TcTypeB, StringLUT.ThermocoupleModel_TcTypeB),
            new(ThermocoupleModel.TcTypeC, StringLUT.ThermocoupleModel_TcTypeC),
            new(ThermocoupleModel.TcTypeD, StringLUT.ThermocoupleModel_TcTypeD),
            new(ThermocoupleModel.TcTypeE, StringLUT.ThermocoupleModel_TcTypeE),
            new(ThermocoupleModel.TcTypeG2, StringLUT.ThermocoupleModel_TcTypeG2),
            new(ThermocoupleModel.TcTypeJ, StringLUT.ThermocoupleModel_TcTypeJ),
            new(ThermocoupleModel.TcTypeK, StringLUT.ThermocoupleModel_TcTypeK),
            new(ThermocoupleModel.TcTypeL, StringLUT.ThermocoupleModel_TcTypeL),
            new(ThermocoupleModel.TcTypeM, StringLUT.ThermocoupleModel_TcTypeM),
            new(ThermocoupleModel.TcTypeN, StringLUT.ThermocoupleModel_TcTypeN),
            new(ThermocoupleModel.TcTypeR, StringLUT.ThermocoupleModel_TcTypeR),
            new(ThermocoupleModel.TcTypeS, StringLUT.ThermocoupleModel_TcTypeS),
            new(ThermocoupleModel.TcTypeT, StringLUT.ThermocoupleModel_TcTypeT),
            new(ThermocoupleModel.TcTypeU, StringLUT.ThermocoupleModel_TcTypeU),
        }.AsReadOnly();
}
