using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Validation;
using System;
using System.Windows.Controls;
using UnitsNet;
using UnitsNet.Units;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

/// <summary>
/// Interaction logic for <see cref="VoltageMeasurementSettingsControl"/>.
/// </summary>
public sealed partial class VoltageMeasurementSettingsControl
    : SingleMeasurementSettingsControlBase<VoltageMeasurementSettings>
{
    private ElectricPotentialUnit selectedElectricPotentialUnit = ElectricPotentialUnit.Volt;
    private IMeasurementValidator<ElectricPotential> measurementValidator;

    /// <summary>
    /// Initializes a new instance of the <see cref="VoltageMeasurementSettingsControl"/> class.
    /// </summary>
    public VoltageMeasurementSettingsControl()
    {
        // Assigned before InitializeComponent so the validator is never null, even for bindings
        // that read it while the XAML loads.
        measurementValidator = new EmptyValidator<ElectricPotential>();
        InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the selected electric potential unit.
    /// </summary>
    /// <value>The selected electric potential unit.</value>
    public ElectricPotentialUnit SelectedElectricPotentialUnit
    {
        get => selectedElectricPotentialUnit;
        set
        {
            if (selectedElectricPotentialUnit != value)
            {
                selectedElectricPotentialUnit = value;
                UpdateMeasurementSetting();
            }
        }
    }

    /// <summary>
    /// Gets or sets the measurement validator.
    /// </summary>
    /// <value>The measurement validator.</value>
    public IMeasurementValidator<ElectricPotential> MeasurementValidator
    {
        get => measurementValidator;
        set
        {
            // Null is rejected; any other value, even the same one, is written back.
            measurementValidator = value ?? throw new ArgumentNullException(nameof(value));
            UpdateMeasurementSetting();
        }
    }
    /// <summary>
    /// Writes only when a voltage setting is bound; otherwise the change stays in the fields.
    /// </summary>
    private void UpdateMeasurementSetting()
    {
        var setting = MeasurementSetting;

        if (setting != null)
        {
            setting.OutputResultUnit = selectedElectricPotentialUnit;
            setting.Validator = measurementValidator;
        }
    }

    /// <inheritdoc/>
    protected override void UpdateMeasurementSetting(VoltageMeasurementSettings newValue)
    {
        // Fields are set directly so loading writes nothing back to the new setting; the notices
        // then refresh the bindings.
        selectedElectricPotentialUnit = newValue.OutputResultUnit;
        measurementValidator = newValue.Validator;
        InvokePropertyChanged(nameof(SelectedElectricPotentialUnit));
        InvokePropertyChanged(nameof(MeasurementValidator));
    }
}
