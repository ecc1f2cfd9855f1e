using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Validation;

/// <summary>
/// Interaction logic for ElectricCurrentValidationControl.xaml
/// </summary>
public partial class ElectricCurrentValidationControl : ValidationControlBase<ElectricCurrent>
{
    /// <summary>
    /// Stays at ampere until a loaded validator supplies its own unit.
    /// </summary>
    private ElectricCurrentUnit selectedElectricCurrentUnit = ElectricCurrentUnit.Ampere;

    public ElectricCurrentUnit SelectedElectricCurrentUnit
    {
        get => selectedElectricCurrentUnit;
        set
        {
            // Notifies only when the unit actually changes.
            if (selectedElectricCurrentUnit != value)
            {
                selectedElectricCurrentUnit = value;
                InvokePropertyChanged(nameof(SelectedElectricCurrentUnit));
            }
        }
    }

    public ElectricCurrentValidationControl() : base(UiDefaults.DefaultElectricCurrent)
    {
        InitializeComponent();
    }

    protected override void OnValidatorChanged(IMeasurementValidator<ElectricCurrent> newValidator)
    {
        base.OnValidatorChanged(newValidator);

        if (newValidator is ElectricCurrentPercentageValidator electricCurrentPercentageValidator)
        {
            // Writes the field directly and always raises the notification, so bindings refresh
            // even when the loaded check keeps the same unit.
            selectedElectricCurrentUnit = electricCurrentPercentageValidator.SetValue.Unit;
            InvokePropertyChanged(nameof(SelectedElectricCurrentUnit));
        }
        else if (newValidator is AbsoluteValuesValidator<ElectricCurrent> absoluteElectricCurrentValidator)
        {
            // Absolute bounds take their unit from the lower border only; the upper border's unit
            // is not read. Any other validator type leaves the unit unchanged.
            selectedElectricCurrentUnit = absoluteElectricCurrentValidator.LowerBorder.Unit;
            InvokePropertyChanged(nameof(SelectedElectricCurrentUnit));
        }
    }

    protected override ElectricCurrentPercentageValidator CreatePercentageValidator(ElectricCurrent setValue,
        double lowerPercentage, double upperPercentage)
    {
        return new ElectricCurrentPercentageValidator(setValue, lowerPercentage, upperPercentage);
    }
}
