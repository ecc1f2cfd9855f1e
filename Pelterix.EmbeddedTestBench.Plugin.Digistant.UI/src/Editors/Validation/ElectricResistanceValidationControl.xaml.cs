using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Validation;

/// <summary>
/// Interaction logic for ElectricResistanceValidationControl.xaml
/// </summary>
public partial class ElectricResistanceValidationControl : ValidationControlBase<ElectricResistance>
{
    /// <summary>
    /// Ohm stays selected until a loaded validator supplies its own unit.
    /// </summary>
    private ElectricResistanceUnit selectedElectricResistanceUnit = ElectricResistanceUnit.Ohm;

    public ElectricResistanceUnit SelectedElectricResistanceUnit
    {
        get => selectedElectricResistanceUnit;
        set
        {
            if (selectedElectricResistanceUnit != value)
            {
                selectedElectricResistanceUnit = value;
                InvokePropertyChanged(nameof(SelectedElectricResistanceUnit));
            }
        }
    }

    public ElectricResistanceValidationControl() : base(UiDefaults.DefaultElectricResistance)
    {
        InitializeComponent();
    }

    protected override void OnValidatorChanged(IMeasurementValidator<ElectricResistance> newValidator)
    {
        base.OnValidatorChanged(newValidator);

        if (newValidator is ElectricResistancePercentageValidator electricResistancePercentageValidator)
        {
            // Assigns the field rather than the property so bindings are told of the unit every
            // time a percentage validator arrives, even if it did not change.
            selectedElectricResistanceUnit = electricResistancePercentageValidator.SetValue.Unit;
            InvokePropertyChanged(nameof(SelectedElectricResistanceUnit));
        }
        else if (newValidator is AbsoluteValuesValidator<ElectricResistance> absoluteElectricResistanceValidator)
        {
            // Only the lower border's unit is used for absolute bounds. Validators of any other
            // type leave the selected unit as it was.
            selectedElectricResistanceUnit = absoluteElectricResistanceValidator.LowerBorder.Unit;
            InvokePropertyChanged(nameof(SelectedElectricResistanceUnit));
        }
    }

    protected override ElectricResistancePercentageValidator CreatePercentageValidator(ElectricResistance setValue,
        double lowerPercentage, double upperPercentage)
    {
        return new ElectricResistancePercentageValidator(setValue, lowerPercentage, upperPercentage);
    }
}
