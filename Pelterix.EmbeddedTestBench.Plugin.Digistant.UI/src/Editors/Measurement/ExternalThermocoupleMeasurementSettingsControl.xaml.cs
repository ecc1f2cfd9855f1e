using System;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for ExternalThermocoupleMeasurementSettingsControl.xaml
/// </summary>
public sealed partial class ExternalThermocoupleMeasurementSettingsControl : SingleMeasurementSettingsControlBase<Model.MeasurementSettings.ExternalThermocoupleMeasurementSettings>
{
    #region Fields

    private Model.Enumerations.ThermocoupleModel selectedThermocoupleModel;
    /// <summary>
    /// Celsius applies until a setting is loaded.
    /// </summary>
    private UnitsNet.Units.TemperatureUnit selectedOutputTemperatureUnit = UnitsNet.Units.TemperatureUnit.DegreeCelsius;
    private Interfaces.IMeasurementValidator<UnitsNet.Temperature> measurementValidator;

    #endregion

    #region Properties

    /// <inheritdoc />
    public Model.Enumerations.ThermocoupleModel SelectedThermocouple
    {
        get => selectedThermocoupleModel;
        set
        {
            // Only a real change writes to the setting; re-selecting the same model does nothing.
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
    public Interfaces.IMeasurementValidator<UnitsNet.Temperature> MeasurementValidator
    {
        get => measurementValidator;
        set
        {
            // Has no equality check, so assigning the current validator again still writes it
            // through.
            measurementValidator = value ?? throw new ArgumentNullException(nameof(value));
            UpdateMeasurementSetting();
        }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Initialises a new instance of the <see cref="ExternalThermocoupleMeasurementSettingsControl"/> class.
    /// </summary>
    public ExternalThermocoupleMeasurementSettingsControl()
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
        // With no setting bound, choices stay only in the fields. Every call writes all three
        // values, so one change also re-writes the others from the fields.
        if (measurementSetting != null)
        {
            measurementSetting.ThermocoupleModel = selectedThermocoupleModel;
            measurementSetting.OutputTemperatureUnit = selectedOutputTemperatureUnit;
            measurementSetting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc />
    protected override void UpdateMeasurementSetting(Model.MeasurementSettings.ExternalThermocoupleMeasurementSettings newValue)
    {
        // Fields are set directly, bypassing the setters, so loading does not write back into
        // newValue. The notifications below then refresh the bindings.
        selectedThermocoupleModel = newValue.ThermocoupleModel;
        selectedOutputTemperatureUnit = newValue.OutputTemperatureUnit;
        measurementValidator = newValue.Validator;

        InvokePropertyChanged(nameof(SelectedThermocouple));
        InvokePropertyChanged(nameof(SelectedOutputTemperatureUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }

    #endregion
}
