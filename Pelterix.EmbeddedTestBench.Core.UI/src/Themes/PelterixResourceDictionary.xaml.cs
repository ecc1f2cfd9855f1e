using System.Windows;

namespace Pelterix.EmbeddedTestBench.Core.UI.Themes;

/// <summary>
/// The styles, templates and converters the programs and plugins look up by key; merged into the
/// application's resources by the programs' Main.
/// </summary>
public partial class PelterixResourceDictionary : ResourceDictionary
{
    public PelterixResourceDictionary()
    {
        InitializeComponent();
    }
}
