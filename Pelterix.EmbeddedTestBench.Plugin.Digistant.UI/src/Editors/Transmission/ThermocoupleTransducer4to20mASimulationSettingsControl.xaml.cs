using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for ThermocoupleTransducer4to20mASimulationSettingsControl.xaml. Its data context is the thermocouple transducer 4 - 20 mA simulation setting it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class ThermocoupleTransducer4to20mASimulationSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ThermocoupleTransducer4to20mASimulationSettingsControl"/> class.
    /// </summary>
    public ThermocoupleTransducer4to20mASimulationSettingsControl()
    {
        InitializeComponent();
    }
}
