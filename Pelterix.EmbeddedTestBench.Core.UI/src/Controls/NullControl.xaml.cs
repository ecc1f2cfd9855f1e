/*
 * Empty user control whose code only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für NullControl.xaml
    /// </summary>
    public partial class NullControl : UserControl
    {
        public NullControl()
        {
            InitializeComponent();
        }
    }
}
