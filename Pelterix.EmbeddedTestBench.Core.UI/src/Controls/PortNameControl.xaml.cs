/*
 * Property editor for choosing a serial port name. The port names found on the machine are read
 * once, when the control is built, and exposed as AvailablePorts for the XAML to list. The
 * selected name is stored in the string dependency property EditValue.
 */
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;

using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für PortNameControl.xaml
    /// </summary>
    [PropertyEditor("{498C8342-8B7C-455A-A57A-BFEA7E0B029F}")]
    public sealed partial class PortNameControl : UserControl
    {
        #region Fields

        /// <summary>
        /// The default is null, meaning no port is selected. EditValue may also hold a name that is
        /// not in AvailablePorts.
        /// </summary>
        [PropertyEditorEditValueDependencyPropertyAttribute]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(string),
            typeof(PortNameControl),
            new PropertyMetadata(null));

        #endregion Fields

        #region Properties

        public string EditValue
        {
            get { return (string)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public IReadOnlyCollection<string> AvailablePorts { get; }

        #endregion Properties

        #region Constructors

        public PortNameControl()
        {
            // Filled before InitializeComponent so that bindings created by the XAML see the list.
            // The list is a snapshot, so ports added later appear only in a newly built control.
            AvailablePorts = GetPortNames();

            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        private static IReadOnlyCollection<string> GetPortNames()
        {
            // SerialPort.GetPortNames returns an array in no guaranteed order. Copying it into a
            // List lets it be returned as a read-only collection.
            var portNames = new List<string>(SerialPort.GetPortNames());

            return portNames.AsReadOnly();
        }

        #endregion Methods
    }
}
