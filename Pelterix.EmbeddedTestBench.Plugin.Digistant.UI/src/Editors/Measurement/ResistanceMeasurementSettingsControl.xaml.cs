using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for ResistanceMeasurementSettingsControl.xaml
/// </summary>
public sealed partial class ResistanceMeasurementSettingsControl : SingleMeasurementSettingsControlBase<Model.MeasurementSettings.ResistanceMeasurementSettings>
{
    #region Fields

    private bool considerLeadResistanceResistanceMeasurement;
    /// <summary>
    /// The default of 1 stays in the field until a setting is loaded.
    /// </summary>
    private int leadResistanceResistanceMeasurement = 1;
    private bool displayControlForLeadResistanceResistanceMeasurement;
    private Interfaces.IMeasurementValidator<UnitsNet.ElectricResistance> measurementValidator;

    #endregion

    #region Properties

    /// <inheritdoc />
    public bool ConsiderLeadResistanceResistanceMeasurement
    {
        get => considerLeadResistanceResistanceMeasurement;
        set
        {
            if (considerLeadResistanceResistanceMeasurement != value)
            {
                considerLeadResistanceResistanceMeasurement = value;
                // Must come after the field assignment: the display setter accepts true only while
                // this field is already true.
                DisplayControlForLeadResistanceResistanceMeasurement = considerLeadResistanceResistanceMeasurement;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <inheritdoc />
    public string LeadResistanceResistanceMeasurement
    {
        // Formatted with the current culture, matching the parse in the setter.
        get => leadResistanceResistanceMeasurement.ToString(Thread.CurrentThread.CurrentCulture);
        set
        {
            // NumberStyles.Integer allows surrounding whitespace and a leading sign: " 12 " gives
            // 12, while "1.5" or an empty string fail and throw below.
            if (int.TryParse(value, NumberStyles.Integer, Thread.CurrentThread.CurrentCulture, out int integerValue))
            {
                // Checked before assignment, so an out-of-range value never reaches the field or
                // the setting.
                ThrowHelper.ThrowOnLeadResistanceOutOfRange(integerValue);
                leadResistanceResistanceMeasurement = integerValue;
                UpdateMeasurementSetting();
            }
            else
            {
                throw new ArgumentException(ExceptionMessages.InputIsNotAnInteger);
            }
        }
    }

    /// <inheritdoc />
    public bool DisplayControlForLeadResistanceResistanceMeasurement
    {
        get => displayControlForLeadResistanceResistanceMeasurement;
        private set
        {
            if (displayControlForLeadResistanceResistanceMeasurement != value)
            {
                // True is accepted only while lead resistance is considered; false is always
                // accepted. Any other case leaves the flag unchanged.
                if (value  && considerLeadResistanceResistanceMeasurement)
                {
                    displayControlForLeadResistanceResistanceMeasurement = true;
                    InvokePropertyChanged(nameof(DisplayControlForLeadResistanceResistanceMeasurement));
                }
                else if (!value)
                {
                    displayControlForLeadResistanceResistanceMeasurement = false;
                    InvokePropertyChanged(nameof(DisplayControlForLeadResistanceResistanceMeasurement));
                }
            }
        }
    }

    /// <inheritdoc />
    public Interfaces.IMeasurementValidator<UnitsNet.ElectricResistance> MeasurementValidator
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
    /// Initialises a new instance of the <see cref="ResistanceMeasurementSettingsControl"/> class.
    /// </summary>
    public ResistanceMeasurementSettingsControl()
    {
        // Set before InitializeComponent so the getter never returns null.
        measurementValidator = new Model.Validation.EmptyValidator<UnitsNet.ElectricResistance>();

        InitializeComponent();
    }

    #endregion

    #region Methods

    private void UpdateMeasurementSetting()
    {
        var measurementSetting = MeasurementSetting;
        // With no setting bound, values stay only in the fields. Every call writes all three, so
        // one change also re-writes the others.
        if (measurementSetting != null)
        {
            measurementSetting.ConsiderLeadResistance = considerLeadResistanceResistanceMeasurement;
            measurementSetting.LeadResistance = leadResistanceResistanceMeasurement;
            measurementSetting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc />
    protected override void UpdateMeasurementSetting(Model.MeasurementSettings.ResistanceMeasurementSettings newValue)
    {
        // Fields are set directly so loading does not write back into newValue. The consider field
        // must be set before the display flag below, which reads it.
        considerLeadResistanceResistanceMeasurement = newValue.ConsiderLeadResistance;
        leadResistanceResistanceMeasurement =newValue.LeadResistance;
        measurementValidator = newValue.Validator;

        DisplayControlForLeadResistanceResistanceMeasurement = considerLeadResistanceResistanceMeasurement;
        InvokePropertyChanged(nameof(ConsiderLeadResistanceResistanceMeasurement));
        InvokePropertyChanged(nameof(LeadResistanceResistanceMeasurement));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }

    #endregion
}
