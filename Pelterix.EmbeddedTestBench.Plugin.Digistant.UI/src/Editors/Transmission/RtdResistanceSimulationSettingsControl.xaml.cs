using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for RtdResistanceSimulationSettingsControl.xaml. Its data context is the RTD resistance simulation setting it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class RtdResistanceSimulationSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RtdResistanceSimulationSettingsControl"/> class.
    /// </summary>
    public RtdResistanceSimulationSettingsControl()
    {
        InitializeComponent();
    }
}
