using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for <see cref="ThermocoupleTransducer4to20mAMeasurementSettingsControl"/>.
/// </summary>
public sealed partial class ThermocoupleTransducer4to20mAMeasurementSettingsControl
    : SingleMeasurementSettingsControlBase<ThermocoupleVoltageTransducer4to20mAMeasurementSettings>
{
    private ThermocoupleModel selectedThermocoupleModel;
    private TemperatureUnit selectedOutputTemperatureUnit = TemperatureUnit.DegreeCelsius;
    private TemperatureUnit selectedUpperLowerLimitTemperatureUnit = TemperatureUnit.DegreeCelsius;
    /// <summary>
    /// Both limits start at the same default temperature until a setting is loaded.
    /// </summary>
    private Temperature temperatureOfLowerLimit = UiDefaults.DefaultTemperature;
    private Temperature temperatureOfUpperLimit = UiDefaults.DefaultTemperature;
    private IMeasurementValidator<Temperature> measurementValidator;

    /// <summary>
    /// Initializes a new instance of the <see cref="ThermocoupleTransducer4to20mAMeasurementSettingsControl"/> class.
    /// </summary>
    public ThermocoupleTransducer4to20mAMeasurementSettingsControl()
    {
        // Assigned before InitializeComponent so the validator is never null, even for bindings
        // that read it while the XAML loads.
        measurementValidator = new EmptyValidator<Temperature>();
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the selected thermocouple type.
    /// </summary>
    /// <value>The selected thermocouple type.</value>
    public ThermocoupleModel SelectedThermocouple
    {
        get => selectedThermocoupleModel;
        set
        {
            if (selectedThermocoupleModel != value)
            {
                selectedThermocoupleModel = value;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <summary>
    /// Gets or sets the selected output temperature unit.
    /// </summary>
    /// <value>The selected output temperature unit.</value>
    public TemperatureUnit SelectedOutputTemperatureUnit
    {
        get => selectedOutputTemperatureUnit;
        set
        {
            if (selectedOutputTemperatureUnit != value)
            {
                selectedOutputTemperatureUnit = value;
                UpdateMeasurementSetting();
            }

        }
    }
    
    /// <summary>
    /// Gets or sets the selected temperature unit for the upper and lower limit.
    /// </summary>
    /// <value>The selected temperature unit for the upper and lower limit.</value>
    public TemperatureUnit SelectedUpperLowerLimitTemperatureUnit
    {
        get => selectedUpperLowerLimitTemperatureUnit;
        set
        {
            if (selectedUpperLowerLimitTemperatureUnit != value)
            {
                selectedUpperLowerLimitTemperatureUnit = value;
                // Only notifies. Nothing reaches the setting, whose limits are Temperature values
                // with their own unit.
                InvokePropertyChanged(nameof(SelectedUpperLowerLimitTemperatureUnit));
            }
        }
    }

    /// <summary>
    /// Gets or sets the temperature of the lower limit.
    /// </summary>
    /// <value>The temperature of the lower limit.</value>
    public Temperature TemperatureOfLowerLimit
    {
        get => temperatureOfLowerLimit;
        set
        {
            // No equality, order or range check here. Each assignment writes every value back and
            // raises no change notice.
            temperatureOfLowerLimit = value;
            UpdateMeasurementSetting();
        }
    }

    /// <summary>
    /// Gets or sets the temperature of the upper limit.
    /// </summary>
    /// <value>The temperature of the upper limit.</value>
    public Temperature TemperatureOfUpperLimit
    {
        get => temperatureOfUpperLimit;
        set
        {
            temperatureOfUpperLimit = value;
            UpdateMeasurementSetting();
        }
    }

    /// <summary>
    /// Gets or sets the measurement validator.
    /// </summary>
    /// <value>The measurement validator.</value>
    public IMeasurementValidator<Temperature> MeasurementValidator
    {
        get => measurementValidator;
        set
        {
            measurementValidator = value ?? throw new ArgumentNullException(nameof(value));
            UpdateMeasurementSetting();
        }
    }

    /// <summary>
    /// Updates the measurement setting.
    /// </summary>
    private void UpdateMeasurementSetting()
    {
        // Null when nothing is bound or the bound setting is of another type; edits then remain
        // only in the fields. Every change writes all values.
        var setting = MeasurementSetting;

        if (setting != null)
        {
            setting.MinimumTemperature = temperatureOfLowerLimit;
            setting.MaximumTemperature = temperatureOfUpperLimit;
            setting.ThermocoupleModel = selectedThermocoupleModel;
            setting.OutputTemperatureUnit = selectedOutputTemperatureUnit;
            setting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc/>
    protected override void UpdateMeasurementSetting(ThermocoupleVoltageTransducer4to20mAMeasurementSettings newValue)
    {
        // Direct field assignment keeps loading from writing back. Property setters would push
        // this panel's older values into the new setting mid-load.
        selectedThermocoupleModel = newValue.ThermocoupleModel;
        selectedOutputTemperatureUnit = newValue.OutputTemperatureUnit;
        temperatureOfLowerLimit = newValue.MinimumTemperature;
        temperatureOfUpperLimit = newValue.MaximumTemperature;
        // Only the minimum decides the limit unit: a minimum of 0 °C and a maximum of 392 °F show
        // DegreeCelsius.
        selectedUpperLowerLimitTemperatureUnit = newValue.MinimumTemperature.Unit;
        measurementValidator = newValue.Validator;
        // The setters were bypassed, so these notices are the only way bindings learn of the
        // loaded values.
        InvokePropertyChanged(nameof(SelectedThermocouple));
        InvokePropertyChanged(nameof(SelectedOutputTemperatureUnit));
        InvokePropertyChanged(nameof(TemperatureOfLowerLimit));
        InvokePropertyChanged(nameof(TemperatureOfUpperLimit));
        InvokePropertyChanged(nameof(SelectedUpperLowerLimitTemperatureUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }
}
