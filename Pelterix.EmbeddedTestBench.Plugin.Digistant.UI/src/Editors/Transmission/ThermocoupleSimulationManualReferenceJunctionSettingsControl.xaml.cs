using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for ThermocoupleSimulationManualReferenceJunctionSettingsControl.xaml. Its data context is the thermocouple simulation setting with manual reference junction it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class ThermocoupleSimulationManualReferenceJunctionSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ThermocoupleSimulationManualReferenceJunctionSettingsControl"/> class.
    /// </summary>
    public ThermocoupleSimulationManualReferenceJunctionSettingsControl()
    {
        InitializeComponent();
    }
}
