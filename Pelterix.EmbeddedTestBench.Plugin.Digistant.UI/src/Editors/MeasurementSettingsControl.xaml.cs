using System;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.MeasurementSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Measurement;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors;

/// <summary>
/// Editor of a Digistant measurement setting: the function combo box picks the kind of measurement,
/// the panel below edits the setting of that kind.
/// </summary>
[PropertyEditor(DigistantEditorGuids.MeasurementEditor)]
public partial class MeasurementSettingsControl : UserControl
{
    /// <summary>
    /// The edited measurement setting. Choosing another function replaces it with a new setting
    /// of that function; the panels change the setting in place.
    /// </summary>
    [PropertyEditorEditValueDependencyProperty]
    public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
        nameof(EditValue),
        typeof(IDigistantMeasurementSetting),
        typeof(MeasurementSettingsControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

    /// <summary>
    /// The edited measurement setting.
    /// </summary>
    public IDigistantMeasurementSetting? EditValue
    {
        get => (IDigistantMeasurementSetting?)GetValue(EditValueDependencyProperty);
        set => SetValue(EditValueDependencyProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MeasurementSettingsControl"/> class.
    /// </summary>
    public MeasurementSettingsControl()
    {
        InitializeComponent();
    }

    private void OnFunctionSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The combo box passes through other entries when its language changes; only the entry it
        // settles on counts, so the selection is read once the current work is done.
        Dispatcher.BeginInvoke(new Action(ApplySelectedFunction));
    }

    private void ApplySelectedFunction()
    {
        // The setting already edited keeps its values when its own function is chosen again.
        if (functionComboBox.SelectedValue is DigistantMeasurementFunction function && EditValue?.RepresentingFunction != function)
        {
            EditValue = CreateDefaultSetting(function);
        }
    }

    private void ShowSetting(IDigistantMeasurementSetting? setting)
    {
        if (setting == null)
        {
            functionComboBox.SelectedIndex = -1;
            settingsPanelHost.Content = null;
            return;
        }

        functionComboBox.SelectedValue = setting.RepresentingFunction;
        settingsPanelHost.Content = CreatePanel(setting);
    }

    /// <summary>
    /// A new setting of the function with the plugin's default values.
    /// </summary>
    private static IDigistantMeasurementSetting CreateDefaultSetting(DigistantMeasurementFunction function) => function switch
    {
        DigistantMeasurementFunction.Voltage => new VoltageMeasurementSettings(UiDefaults.DefaultElectricPotentialUnit),
        DigistantMeasurementFunction.Current => new CurrentMeasurementSettings(),
        DigistantMeasurementFunction.ThermocoupleMeasurementInternalReferenceJunction => new InternalThermocoupleMeasurementSettings(UiDefaults.DefaultThermocouple, UiDefaults.DefaultTemperatureUnit),
        DigistantMeasurementFunction.ThermocoupleMeasurementManualReferenceJunction => new ManualThermocoupleMeasurementSettings(UiDefaults.DefaultThermocouple, UiDefaults.DefaultTemperatureUnit, UiDefaults.DefaultTemperature),
        DigistantMeasurementFunction.ThermocoupleMeasurementExternalReferenceJunction => new ExternalThermocoupleMeasurementSettings(UiDefaults.DefaultThermocouple, UiDefaults.DefaultTemperatureUnit),
        DigistantMeasurementFunction.ThermocoupleMeasurement4to20mA => new ThermocoupleVoltageTransducer4to20mAMeasurementSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple, UiDefaults.DefaultTemperatureUnit),
        DigistantMeasurementFunction.ThermocoupleMeasurement0to20mA => new ThermocoupleVoltageTransducer0to20mAMeasurementSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple, UiDefaults.DefaultTemperatureUnit),
        DigistantMeasurementFunction.TemperatureRtd => new RtdTemperatureMeasurementSettings(UiDefaults.DefaultRtdType, false, 1, UiDefaults.DefaultTemperatureUnit),
        DigistantMeasurementFunction.Resistance => new ResistanceMeasurementSettings(false, 1),
        _ => throw new ArgumentOutOfRangeException(nameof(function), function, null),
    };

    /// <summary>
    /// The panel that edits the given setting.
    /// </summary>
    private static FrameworkElement? CreatePanel(IDigistantMeasurementSetting setting) => setting switch
    {
        VoltageMeasurementSettings voltage => new VoltageMeasurementSettingsControl { MeasurementSetting = voltage },
        CurrentMeasurementSettings current => new CurrentMeasurementSettingsControl { MeasurementSetting = current },
        InternalThermocoupleMeasurementSettings internalThermocouple => new InternalThermocoupleMeasurementSettingsControl { MeasurementSetting = internalThermocouple },
        ManualThermocoupleMeasurementSettings manualThermocouple => new ManualThermocoupleMeasurementSettingsControl { MeasurementSetting = manualThermocouple },
        ExternalThermocoupleMeasurementSettings externalThermocouple => new ExternalThermocoupleMeasurementSettingsControl { MeasurementSetting = externalThermocouple },
        ThermocoupleVoltageTransducer4to20mAMeasurementSettings transducer4to20mA => new ThermocoupleTransducer4to20mAMeasurementSettingsControl { MeasurementSetting = transducer4to20mA },
        ThermocoupleVoltageTransducer0to20mAMeasurementSettings transducer0to20mA => new ThermocoupleTransducer0to20mAMeasurementSettingsControl { MeasurementSetting = transducer0to20mA },
        RtdTemperatureMeasurementSettings rtdTemperature => new RtdTemperatureMeasurementSettingsControl { MeasurementSetting = rtdTemperature },
        ResistanceMeasurementSettings resistance => new ResistanceMeasurementSettingsControl { MeasurementSetting = resistance },
        _ => null,
    };

    private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MeasurementSettingsControl control)
        {
            control.ShowSetting(e.NewValue as IDigistantMeasurementSetting);
        }
    }
}
