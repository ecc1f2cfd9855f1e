using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for <see cref="RtdTemperatureMeasurementSettingsControl"/>.
/// </summary>
public sealed partial class RtdTemperatureMeasurementSettingsControl
    : SingleMeasurementSettingsControlBase<RtdTemperatureMeasurementSettings>
{
    /// <summary>
    /// Starts at 1 ohm. Loading a setting replaces it without the range check the setter applies.
    /// </summary>
    private int leadResistanceTemperatureMeasurement = 1;
    private RtdType selectedRtdType;
    private bool considerLeadResistanceTemperatureMeasurement;
    private TemperatureUnit selectedOutputTemperatureUnit = TemperatureUnit.DegreeCelsius;
    private bool displayControlForLeadResistanceTemperatureMeasurement;
    private IMeasurementValidator<Temperature> measurementValidator;

    /// <summary>
    /// Initializes a new instance of the <see cref="RtdTemperatureMeasurementSettingsControl"/> class.
    /// </summary>
    public RtdTemperatureMeasurementSettingsControl()
    {
        // Assigned before InitializeComponent so the validator is never null, even for bindings
        // that read it while the XAML loads.
        measurementValidator = new EmptyValidator<Temperature>();
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the selected rtd type.
    /// </summary>
    /// <value>The selected rtd type.</value>
    public RtdType SelectedRtdType
    {
        get => selectedRtdType;
        set
        {
            if (selectedRtdType != value)
            {
                selectedRtdType = value;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the lead resistance should be considered for measuring the temperature.
    /// </summary>
    /// <value>Whether the lead resistance should be considered for measuring the temperature.</value>
    public bool ConsiderLeadResistanceTemperatureMeasurement
    {
        get => considerLeadResistanceTemperatureMeasurement;
        set
        {
            if (considerLeadResistanceTemperatureMeasurement != value)
            {
                considerLeadResistanceTemperatureMeasurement = value;
                // Must follow the field assignment: the display setter accepts true only while
                // this field is already true.
                DisplayControlForLeadResistanceTemperatureMeasurement = considerLeadResistanceTemperatureMeasurement;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <summary>
    /// Gets or sets the lead resistance in Ohm.
    /// </summary>
    /// <value>The lead resistance in Ohm.</value>
    public string LeadResistanceTemperatureMeasurement
    {
        get
        {
            return leadResistanceTemperatureMeasurement.ToString(Thread.CurrentThread.CurrentCulture);
        }
        set
        {
            // NumberStyles.Integer allows only surrounding blanks and a leading sign, so " 12 "
            // parses to 12 while "1,000" fails. This setter has no equality check, so entering the
            // same number still writes back.
            if (int.TryParse(value, NumberStyles.Integer, Thread.CurrentThread.CurrentCulture, out int intValue))
            {
                // The range check throws before assignment, so a rejected number reaches neither
                // the field nor the setting.
                ThrowHelper.ThrowOnLeadResistanceOutOfRange(intValue);
                leadResistanceTemperatureMeasurement = intValue;
                UpdateMeasurementSetting();
            }
            else
            {
                // Unparsable text throws and leaves the previous value in place.
                throw new ArgumentException(ExceptionMessages.InputIsNotAnInteger);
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
    /// Gets or sets a value indicating whether to display the input field for the lead resistance.
    /// </summary>
    /// <value>Whether to display the input field for the lead resistance.</value>
    public bool DisplayControlForLeadResistanceTemperatureMeasurement
    {
        get => displayControlForLeadResistanceTemperatureMeasurement;
        private set
        {
            if (displayControlForLeadResistanceTemperatureMeasurement != value)
            {
                // True is taken only while lead resistance is considered; otherwise a true request
                // is ignored. False is always taken.
                if (value && considerLeadResistanceTemperatureMeasurement)
                {
                    displayControlForLeadResistanceTemperatureMeasurement = true;
                    InvokePropertyChanged(nameof(DisplayControlForLeadResistanceTemperatureMeasurement));
                }
                else if(value != true)
                {
                    displayControlForLeadResistanceTemperatureMeasurement = false;
                    InvokePropertyChanged(nameof(DisplayControlForLeadResistanceTemperatureMeasurement));
                }
            }
        }
    }

    /// <summary>
    /// Updates the measurement setting.
    /// </summary>
    private void UpdateMeasurementSetting()
    {
        // Null when no setting is bound or the bound one is not an RTD setting; edits then stay in
        // the fields only. All five values are written on every change, not just the changed one.
        var setting = MeasurementSetting;

        if (setting != null)
        {
            setting.SelectedRtdType = selectedRtdType;
            setting.ConsiderLeadResistance = considerLeadResistanceTemperatureMeasurement;
            setting.LeadResistance = leadResistanceTemperatureMeasurement;
            setting.OutputTemperatureUnit = selectedOutputTemperatureUnit;
            setting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc/>
    protected override void UpdateMeasurementSetting(RtdTemperatureMeasurementSettings newValue)
    {
        // Fields are set directly. Going through the properties would write back after each step
        // and copy this panel's older values into the new setting before they are loaded.
        selectedRtdType = newValue.SelectedRtdType;
        considerLeadResistanceTemperatureMeasurement = newValue.ConsiderLeadResistance;
        leadResistanceTemperatureMeasurement = newValue.LeadResistance;
        selectedOutputTemperatureUnit = newValue.OutputTemperatureUnit;
        measurementValidator = newValue.Validator;
        // Goes through the property, after the consider flag is loaded, so the display flag raises
        // its own change notice.
        DisplayControlForLeadResistanceTemperatureMeasurement = considerLeadResistanceTemperatureMeasurement;
        // The fields bypassed the setters, so bindings see the loaded values only through these
        // notices.
        InvokePropertyChanged(nameof(SelectedRtdType));
        InvokePropertyChanged(nameof(ConsiderLeadResistanceTemperatureMeasurement));
        InvokePropertyChanged(nameof(LeadResistanceTemperatureMeasurement));
        InvokePropertyChanged(nameof(SelectedOutputTemperatureUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }
}
