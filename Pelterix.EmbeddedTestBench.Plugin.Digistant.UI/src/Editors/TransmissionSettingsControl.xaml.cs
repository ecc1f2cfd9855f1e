using System;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.Enumerations;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.Model.TransmissionSettings;
using Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors;

/// <summary>
/// Editor of a Digistant transmission setting: the function combo box picks the kind of transmission,
/// the panel below edits the setting of that kind.
/// </summary>
[PropertyEditor(DigistantEditorGuids.TransmissionEditor)]
public partial class TransmissionSettingsControl : UserControl
{
    /// <summary>
    /// The edited transmission setting. Choosing another function replaces it with a new setting
    /// of that function; the panels change the setting in place.
    /// </summary>
    [PropertyEditorEditValueDependencyProperty]
    public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
        nameof(EditValue),
        typeof(IDigistantTransmissionSetting),
        typeof(TransmissionSettingsControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

    /// <summary>
    /// The edited transmission setting.
    /// </summary>
    public IDigistantTransmissionSetting? EditValue
    {
        get => (IDigistantTransmissionSetting?)GetValue(EditValueDependencyProperty);
        set => SetValue(EditValueDependencyProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransmissionSettingsControl"/> class.
    /// </summary>
    public TransmissionSettingsControl()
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
        if (functionComboBox.SelectedValue is DigistantTransmissionFunction function && EditValue?.RepresentingFunction != function)
        {
            EditValue = CreateDefaultSetting(function);
        }
    }

    private void ShowSetting(IDigistantTransmissionSetting? setting)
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
    private static IDigistantTransmissionSetting CreateDefaultSetting(DigistantTransmissionFunction function) => function switch
    {
        DigistantTransmissionFunction.Voltage => new VoltageTransmissionSettings(UiDefaults.DefaultElectricPotential, false, true, UiDefaults.DefaultElectricPotential),
        DigistantTransmissionFunction.Current => new CurrentTransmissionSettings(UiDefaults.DefaultElectricCurrent, true, UiDefaults.DefaultElectricCurrent),
        DigistantTransmissionFunction.ThermocoupleSimulationWithoutReferenceJunction => new ThermocoupleSimulationSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple),
        DigistantTransmissionFunction.ThermocoupleSimulationManualReferenceJunction => new ThermocoupleSimulationManualReferenceJunctionSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple),
        DigistantTransmissionFunction.ThermocoupleSimulationExternalReferenceJunction => new ThermocoupleSimulationExternalReferenceJunctionSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple),
        DigistantTransmissionFunction.ThermocoupleSimulation4to20mA => new ThermocoupleVoltageTransducer4to20mASimulationSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple),
        DigistantTransmissionFunction.ThermocoupleSimulation0to20mA => new ThermocoupleVoltageTransducer0to20mASimulationSettings(UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultTemperature, UiDefaults.DefaultThermocouple),
        DigistantTransmissionFunction.TemperatureRtd => new RtdThermometerSimulationSettings(UiDefaults.DefaultRtdType, false, 1, UiDefaults.DefaultTemperature, true, UiDefaults.DefaultTemperature),
        DigistantTransmissionFunction.Resistance => new RtdResistanceSimulationSettings(UiDefaults.DefaultElectricResistance, true, UiDefaults.DefaultElectricResistance, false, 1),
        _ => throw new ArgumentOutOfRangeException(nameof(function), function, null),
    };

    /// <summary>
    /// The panel that edits the given setting; the setting is its data context.
    /// </summary>
    private static FrameworkElement? CreatePanel(IDigistantTransmissionSetting setting)
    {
        // The more specific thermocouple settings come before their common base, which serves the
        // simulations without and with external reference junction.
        FrameworkElement? panel = setting switch
        {
            VoltageTransmissionSettings => new VoltageTransmissionSettingsControl(),
            CurrentTransmissionSettings => new CurrentTransmissionSettingsControl(),
            ThermocoupleSimulationManualReferenceJunctionSettings => new ThermocoupleSimulationManualReferenceJunctionSettingsControl(),
            ThermocoupleVoltageTransducer4to20mASimulationSettings => new ThermocoupleTransducer4to20mASimulationSettingsControl(),
            ThermocoupleVoltageTransducer0to20mASimulationSettings => new ThermocoupleTransducer0to20mASimulationSettingsControl(),
            ThermocoupleSimulationSettingBase => new ThermocoupleSimulationSettingsControl(),
            RtdThermometerSimulationSettings => new RtdThermometerSimulationSettingsControl(),
            RtdResistanceSimulationSettings => new RtdResistanceSimulationSettingsControl(),
            _ => null,
        };

        if (panel != null)
        {
            panel.DataContext = setting;
        }

        return panel;
    }

    private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TransmissionSettingsControl control)
        {
            control.ShowSetting(e.NewValue as IDigistantTransmissionSetting);
        }
    }
}
