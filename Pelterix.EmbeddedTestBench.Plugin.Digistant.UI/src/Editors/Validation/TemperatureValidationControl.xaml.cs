using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Validation;

/// <summary>
/// Interaction logic for TemperatureValidationControl.xaml
/// </summary>
public partial class TemperatureValidationControl : ValidationControlBase<Temperature>
{
    /// <summary>
    /// Degrees Celsius until a validator supplies a unit.
    /// </summary>
    private TemperatureUnit selectedTemperatureUnit = TemperatureUnit.DegreeCelsius;

    public TemperatureUnit SelectedTemperatureUnit
    {
        get => selectedTemperatureUnit;
        set
        {
            if (selectedTemperatureUnit != value)
            {
                selectedTemperatureUnit = value;
                InvokePropertyChanged(nameof(SelectedTemperatureUnit));
            }
        }
    }

    public TemperatureValidationControl() : base(UiDefaults.DefaultTemperature)
    {
        InitializeComponent();
    }

    protected override void OnValidatorChanged(IMeasurementValidator<Temperature> newValidator)
    {
        base.OnValidatorChanged(newValidator);

        if (newValidator is TemperaturePercentageValidator temperaturePercentageValidator)
        {
            // Field is set directly and the notification always fires, so the view picks up the
            // set value's unit even when it matches the current one.
            selectedTemperatureUnit = temperaturePercentageValidator.SetValue.Unit;
            InvokePropertyChanged(nameof(SelectedTemperatureUnit));
        }
        else if (newValidator is AbsoluteValuesValidator<Temperature> rangeTemperatureValidator)
        {
            // Absolute bounds report the lower border's unit; the upper border's unit is ignored.
            // Other validator types keep the current unit.
            selectedTemperatureUnit = rangeTemperatureValidator.LowerBorder.Unit;
            InvokePropertyChanged(nameof(SelectedTemperatureUnit));
        }
    }

    protected override TemperaturePercentageValidator CreatePercentageValidator(Temperature setValue,
        double lowerPercentage, double upperPercentage)
    {
        return new TemperaturePercentageValidator(setValue, lowerPercentage, upperPercentage);
    }
}
