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
/// Interaction logic for <see cref="ThermocoupleTransducer0to20mAMeasurementSettingsControl"/>.
/// </summary>
public sealed partial class ThermocoupleTransducer0to20mAMeasurementSettingsControl
    : SingleMeasurementSettingsControlBase<ThermocoupleVoltageTransducer0to20mAMeasurementSettings>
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
    /// Initializes a new instance of the <see cref="ThermocoupleTransducer0to20mAMeasurementSettingsControl"/> class.
    /// </summary>
    public ThermocoupleTransducer0to20mAMeasurementSettingsControl()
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
                // Only notifies. The unit is not written to the setting, which takes the limits as
                // Temperature values carrying their own unit.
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
            // Taken as is, with no equality, order or range check. Every assignment writes all
            // values back but raises no change notice.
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
        // Null when no setting is bound or it is of another type; edits then stay in the fields.
        // All values are written on every change.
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
    protected override void UpdateMeasurementSetting(ThermocoupleVoltageTransducer0to20mAMeasurementSettings newValue)
    {
        // Fields are set directly so loading writes nothing back. Via the properties, each step
        // would copy this panel's older values into the new setting.
        selectedThermocoupleModel = newValue.ThermocoupleModel;
        selectedOutputTemperatureUnit = newValue.OutputTemperatureUnit;
        temperatureOfLowerLimit = newValue.MinimumTemperature;
        temperatureOfUpperLimit = newValue.MaximumTemperature;
        // The limit unit follows the minimum only: a minimum of 0 °C with a maximum of 392 °F
        // shows DegreeCelsius.
        selectedUpperLowerLimitTemperatureUnit = newValue.MinimumTemperature.Unit;
        measurementValidator = newValue.Validator;
        // The fields bypassed the setters, so bindings see the loaded values only through these
        // notices.
        InvokePropertyChanged(nameof(SelectedThermocouple));
        InvokePropertyChanged(nameof(SelectedOutputTemperatureUnit));
        InvokePropertyChanged(nameof(TemperatureOfLowerLimit));
        InvokePropertyChanged(nameof(TemperatureOfUpperLimit));
        InvokePropertyChanged(nameof(SelectedUpperLowerLimitTemperatureUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }
}
