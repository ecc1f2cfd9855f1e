using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for RtdThermometerSimulationSettingsControl.xaml. Its data context is the RTD thermometer simulation setting it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class RtdThermometerSimulationSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RtdThermometerSimulationSettingsControl"/> class.
    /// </summary>
    public RtdThermometerSimulationSettingsControl()
    {
        InitializeComponent();
    }
}
