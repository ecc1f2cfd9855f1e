using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for ManualThermocoupleMeasurementSettingsControl.xaml
/// </summary>
public sealed partial class ManualThermocoupleMeasurementSettingsControl : SingleMeasurementSettingsControlBase<Model.MeasurementSettings.ManualThermocoupleMeasurementSettings>
{
    #region Fields

    private Model.Enumerations.ThermocoupleModel selectedThermocoupleModel;
    private UnitsNet.Units.TemperatureUnit selectedOutputTemperatureUnit = UnitsNet.Units.TemperatureUnit.DegreeCelsius;
    /// <summary>
    /// A display choice for the reference junction input only; it is never written to the setting.
    /// </summary>
    private UnitsNet.Units.TemperatureUnit selectedReferenceJunctionTemperatureUnit = UnitsNet.Units.TemperatureUnit.DegreeCelsius;
    private Interfaces.IMeasurementValidator<UnitsNet.Temperature> measurementValidator;

    /// <summary>
    /// Used until a setting is loaded.
    /// </summary>
    private UnitsNet.Temperature temperatureOfReferenceJunction = UiDefaults.DefaultTemperature;

    #endregion

    #region Properties

    /// <inheritdoc />
    public Model.Enumerations.ThermocoupleModel SelectedThermocouple
    {
        get => selectedThermocoupleModel;
        set
        {
            // Only a real change writes to the setting.
            if (selectedThermocoupleModel != value)
            {
                selectedThermocoupleModel = value;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <inheritdoc />
    public UnitsNet.Units.TemperatureUnit SelectedOutputTemperatureUnit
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

    /// <inheritdoc />
    public UnitsNet.Units.TemperatureUnit SelectedReferenceJunctionTemperatureUnit
    {
        get => selectedReferenceJunctionTemperatureUnit;
        set
        {
            // Raises its own notification because, unlike the other setters here, it does not
            // touch the setting.
            if (selectedReferenceJunctionTemperatureUnit != value)
            {
                selectedReferenceJunctionTemperatureUnit = value;
                InvokePropertyChanged(nameof(SelectedReferenceJunctionTemperatureUnit));
            }
        }
    }

    /// <inheritdoc />
    public UnitsNet.Temperature TemperatureOfReferenceJunction
    {
        get => temperatureOfReferenceJunction;
        set
        {
            // Has no equality check, so every assignment writes through, even of an equal
            // temperature.
            temperatureOfReferenceJunction = value;
            UpdateMeasurementSetting();
        }
    }

    /// <inheritdoc />
    public Interfaces.IMeasurementValidator<UnitsNet.Temperature> MeasurementValidator
    {
        get => measurementValidator;
        set
        {
            // Null is rejected, so the setting never receives a null validator from this control.
            measurementValidator = value ?? throw new ArgumentNullException(nameof(value));
            UpdateMeasurementSetting();
        }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Initialises a new instance of the <see cref="ManualThermocoupleMeasurementSettingsControl"/> class.
    /// </summary>
    public ManualThermocoupleMeasurementSettingsControl()
    {
        // Set before InitializeComponent so the getter never returns null.
        measurementValidator = new Model.Validation.EmptyValidator<UnitsNet.Temperature>();

        InitializeComponent();
    }

    #endregion

    #region Methods

    private void UpdateMeasurementSetting()
    {
        var measurementSetting = MeasurementSetting;
        // With no setting bound, choices stay only in the fields. Every call writes all four
        // values, so one change also re-writes the others.
        if (measurementSetting != null)
        {
            measurementSetting.ThermocoupleModel = selectedThermocoupleModel;
            measurementSetting.OutputTemperatureUnit = selectedOutputTemperatureUnit;
            measurementSetting.ReferenceJunctionTemperature = temperatureOfReferenceJunction;
            measurementSetting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc />
    protected override void UpdateMeasurementSetting(Model.MeasurementSettings.ManualThermocoupleMeasurementSettings newValue)
    {
        // Fields are set directly so loading does not write back into newValue.
        selectedThermocoupleModel = newValue.ThermocoupleModel;
        selectedOutputTemperatureUnit = newValue.OutputTemperatureUnit;
        temperatureOfReferenceJunction = newValue.ReferenceJunctionTemperature;
        // Taken from the loaded temperature so the unit selector matches the value shown.
        selectedReferenceJunctionTemperatureUnit = newValue.ReferenceJunctionTemperature.Unit;
        measurementValidator = newValue.Validator;

        InvokePropertyChanged(nameof(SelectedThermocouple));
        InvokePropertyChanged(nameof(SelectedOutputTemperatureUnit));
        InvokePropertyChanged(nameof(TemperatureOfReferenceJunction));
        InvokePropertyChanged(nameof(SelectedReferenceJunctionTemperatureUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }

    #endregion
}
