using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for CurrentMeasurementSettingsControl.xaml
/// </summary>
public sealed partial class CurrentMeasurementSettingsControl : SingleMeasurementSettingsControlBase<Model.MeasurementSettings.CurrentMeasurementSettings>
{
    /// <summary>
    /// Replaced by the bound setting's validator each time a new setting is loaded.
    /// </summary>
    private Interfaces.IMeasurementValidator<UnitsNet.ElectricCurrent> measurementValidator;

    /// <inheritdoc />
    public Interfaces.IMeasurementValidator<UnitsNet.ElectricCurrent> MeasurementValidator
    {
        get => measurementValidator;
        set
        {
            // Null is rejected, so the bound setting never receives a null validator from this
            // control.
            measurementValidator = value ?? throw new ArgumentNullException(nameof(value));
            UpdateMeasurementSetting();
        }
    }

    /// <inheritdoc />
    public CurrentMeasurementSettingsControl()
    {
        // Set before InitializeComponent so the getter never returns null, even to bindings
        // created there.
        measurementValidator = new Model.Validation.EmptyValidator<UnitsNet.ElectricCurrent>();

        InitializeComponent();
    }

    private void UpdateMeasurementSetting()
    {
        var measurementSetting = MeasurementSetting;
        if (measurementSetting != null)
        {
            measurementSetting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc />
    protected override void UpdateMeasurementSetting(Model.MeasurementSettings.CurrentMeasurementSettings newValue)
    {
        // Assigns the field, not the property, so loading a setting does not write its own
        // validator back into it.
        measurementValidator = newValue.Validator;

        InvokePropertyChanged(nameof(MeasurementValidator));
    }
}
