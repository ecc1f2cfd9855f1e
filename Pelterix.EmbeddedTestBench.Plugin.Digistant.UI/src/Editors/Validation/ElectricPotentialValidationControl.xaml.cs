using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Validation;

/// <summary>
/// Interaction logic for ElectricPotentialValidationControl.xaml
/// </summary>
public partial class ElectricPotentialValidationControl : ValidationControlBase<ElectricPotential>
{
    /// <summary>
    /// Volt until a loaded validator supplies its own unit.
    /// </summary>
    private ElectricPotentialUnit selectedElectricPotentialUnit = ElectricPotentialUnit.Volt;

    public ElectricPotentialUnit SelectedElectricPotentialUnit
    {
        get => selectedElectricPotentialUnit;
        set
        {
            // Unchanged values raise no notification.
            if (selectedElectricPotentialUnit != value)
            {
                selectedElectricPotentialUnit = value;
                InvokePropertyChanged(nameof(SelectedElectricPotentialUnit));
            }
        }
    }

    public ElectricPotentialValidationControl() : base(UiDefaults.DefaultElectricPotential)
    {
        InitializeComponent();
    }

    protected override void OnValidatorChanged(IMeasurementValidator<ElectricPotential> newValidator)
    {
        base.OnValidatorChanged(newValidator);

        if (newValidator is ElectricPotentialPercentageValidator electricPotentialPercentageValidator)
        {
            // Bypasses the setter so the notification fires even when the percentage check's set
            // value uses the unit already selected.
            selectedElectricPotentialUnit = electricPotentialPercentageValidator.SetValue.Unit;
            InvokePropertyChanged(nameof(SelectedElectricPotentialUnit));
        }
        else if (newValidator is AbsoluteValuesValidator<ElectricPotential> absoluteElectricPotentialValidator)
        {
            // For absolute bounds the unit comes from the lower border alone; the upper border may
            // hold another unit. Other validator types keep the current selection.
            selectedElectricPotentialUnit = absoluteElectricPotentialValidator.LowerBorder.Unit;
            InvokePropertyChanged(nameof(SelectedElectricPotentialUnit));
        }
    }

    protected override ElectricPotentialPercentageValidator CreatePercentageValidator(ElectricPotential setValue,
        double lowerPercentage, double upperPercentage)
    {
        // Returns the potential-specific type, so the percentage check keeps this quantity's
        // type.
        return new ElectricPotentialPercentageValidator(setValue, lowerPercentage, upperPercentage);
    }
}
