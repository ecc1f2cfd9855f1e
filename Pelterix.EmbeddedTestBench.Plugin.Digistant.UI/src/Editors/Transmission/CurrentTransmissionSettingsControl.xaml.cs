using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Plugin.Digistant.UI.Editors.Transmission;

/// <summary>
/// Interaction logic for CurrentTransmissionSettingsControl.xaml. Its data context is the current transmission setting it edits; the controls are
/// bound to the setting's properties.
/// </summary>
public sealed partial class CurrentTransmissionSettingsControl : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CurrentTransmissionSettingsControl"/> class.
    /// </summary>
    public CurrentTransmissionSettingsControl()
    {
        InitializeComponent();
    }
}
