using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for ThermocoupleSimulationSettingsControl.xaml. Its data context is the thermocouple simulation setting (without or with external reference junction) it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class ThermocoupleSimulationSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ThermocoupleSimulationSettingsControl"/> class.
    /// </summary>
    public ThermocoupleSimulationSettingsControl()
    {
        InitializeComponent();
    }
}
