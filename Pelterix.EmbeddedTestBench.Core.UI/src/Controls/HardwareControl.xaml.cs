using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls
{
    /// <summary>
    /// Editor for the hardware a step works with: a combo box with the project's hardware whose
    /// hardware type fits the type of the edited property; choosing one sets the property to that
    /// hardware type.
    /// </summary>
    [PropertyEditor(CoreEditorGuids.HardwareEditor)]
    public sealed partial class HardwareControl : UserControl
    {
        [PropertyEditorEditValueDependencyProperty]
        public static readonly DependencyProperty EditValueDependencyProperty = DependencyProperty.Register(
            nameof(EditValue),
            typeof(IHardwareType),
            typeof(HardwareControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Set while the offered hardware is filled in, so clearing the old selection does not
        /// reach the step.
        /// </summary>
        private bool filling;

        public IHardwareType EditValue
        {
            get { return (IHardwareType)GetValue(EditValueDependencyProperty); }
            set { SetValue(EditValueDependencyProperty, value); }
        }

        public HardwareControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The binding to the step's property is set after construction, so the offered hardware is
        /// read from it when the editor is shown.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var binding = BindingOperations.GetBinding(this, EditValueDependencyProperty);
            var propertyType = binding?.Source?.GetType().GetProperty(binding.Path.Path)?.PropertyType;

            // The project's hardware is reached through the step, as the open/close hardware steps
            // do (TestStep.TestCase.TestSpecification.TestProject.Hardwares).
            var testStep = (binding?.Source as TestStepTypeBase)?.TestStep;
            var hardwares = testStep?.TestCase?.TestSpecification?.TestProject?.Hardwares;

            filling = true;
            comboBoxHardware.ItemsSource = hardwares?
                .Select(hardware => hardware.HardwareTypeObject)
                .Where(hardwareType => propertyType != null && propertyType.IsInstanceOfType(hardwareType))
                .ToList();
            comboBoxHardware.SelectedItem = EditValue;
            filling = false;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!filling)
            {
                EditValue = (IHardwareType)comboBoxHardware.SelectedItem;
            }
        }
    }
}
