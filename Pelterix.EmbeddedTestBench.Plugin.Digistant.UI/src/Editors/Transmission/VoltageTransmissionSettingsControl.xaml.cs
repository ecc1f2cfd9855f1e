using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for VoltageTransmissionSettingsControl.xaml. Its data context is the voltage transmission setting it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class VoltageTransmissionSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VoltageTransmissionSettingsControl"/> class.
    /// </summary>
    public VoltageTransmissionSettingsControl()
    {
        InitializeComponent();
    }
}
