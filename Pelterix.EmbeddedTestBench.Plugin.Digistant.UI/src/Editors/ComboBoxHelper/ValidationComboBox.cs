using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.ComboBoxHelper;

using UiHelper;
using Resources;

using Model.Enumerations;

/// <summary>
/// Offers the three validation modes: off, percentage and absolute. DontUse is the off mode and
/// comes first in the list.
/// </summary>
public sealed class ValidationComboBox : ComboBoxWithItemsBase<ValidationType>
{
    public ValidationComboBox() : base(PossibleValidationTypes())
    {
    }

    private static IReadOnlyCollection<ComboBoxItem<ValidationType>> PossibleValidationTypes() => new List<ComboBoxItem<ValidationType>>
        {
            new(ValidationType.None, StringLUT.Validator_DontUse),
            new(ValidationType.Percentage, StringLUT.Validator_Percentage),
            new(ValidationType.Absolute, StringLUT.Validator_Absolute),
        }.AsReadOnly();
}
