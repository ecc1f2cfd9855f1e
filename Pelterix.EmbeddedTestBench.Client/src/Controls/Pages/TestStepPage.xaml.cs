namespace Pelterix.EmbeddedTestBench.Client.Controls.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Pelterix.EmbeddedTestBench.Client.Ui;
    using Pelterix.EmbeddedTestBench.Client.Ui.Key;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
    using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

    /// <summary>
    /// Benutzeroberfläche für einen Testschritt: allgemeine Angaben, Art des Schritts und dessen
    /// Eigenschaften (bearbeitet über die Property-Editoren)
    /// </summary>
    public sealed partial class TestStepPage : UserControl, INotifyPropertyChanged
    {
        private readonly ITestStepTypeProvider stepTypeProvider;
        private readonly IPropertyEditorProvider propertyEditorProvider;

        /// <summary>
        /// Initialisiert die <see cref="TestStepPage"/>-Klasse
        /// </summary>
        public TestStepPage(ITestStep testStep, ITestStepTypeProvider stepTypeProvider, IPropertyEditorProvider propertyEditorProvider)
        {
            // TestStep is set before InitializeComponent so the ElementName bindings find it.
            TestStep = testStep ?? throw new ArgumentNullException(nameof(testStep));
            this.stepTypeProvider = stepTypeProvider ?? throw new ArgumentNullException(nameof(stepTypeProvider));
            this.propertyEditorProvider = propertyEditorProvider ?? throw new ArgumentNullException(nameof(propertyEditorProvider));
            StepProperties = new ObservableCollection<TestStepPropertyRow>();
            InitializeComponent();
            FillStepProperties();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Ruft den aktuellen Testschritt ab
        /// </summary>
        public ITestStep TestStep { get; }

        /// <summary>
        /// Ruft alle auswählbaren Arten von Testschritten ab (aus allen Providern)
        /// </summary>
        public IEnumerable<ITestStepTypeMetadata> SelectableStepTypes
            => stepTypeProvider.CachedValues;

        /// <summary>
        /// Ruft die Art des Testschritts ab oder legt sie fest; eine neue Art ersetzt das
        /// Schrittobjekt durch ein neues dieser Art.
        /// </summary>
        public ITestStepTypeMetadata? SelectedStepType
        {
            get => SelectableStepTypes.FirstOrDefault(x => x.IsCompatible(TestStep.StepTypeObject));
            set
            {
                if (value == null || value.IsCompatible(TestStep.StepTypeObject))
                {
                    return;
                }

                TestStep.StepTypeObject = value.CreateTestStepType(TestStep);
                FillStepProperties();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedStepType)));
            }
        }

        /// <summary>
        /// Ruft die Eigenschaften der aktuellen Schrittart mit ihren Werten ab
        /// </summary>
        public ObservableCollection<TestStepPropertyRow> StepProperties { get; }

        /// <summary>
        /// Liest die Eigenschaften der Schrittart und ihre angezeigten Werte neu ein
        /// </summary>
        private void FillStepProperties()
        {
            StepProperties.Clear();
            foreach (var property in TestStep.GetTestStepTypeMetadata().Properties)
            {
                StepProperties.Add(new TestStepPropertyRow(property, TestStep.StepTypeObject.GetPropertyDisplayValue(property)));
            }
        }

        private void EditProperty_Click(object sender, RoutedEventArgs e)
        {
            // The editor is bound to the step type object, so the change is already made when the
            // window closes; the shown values are read again afterwards.
            if ((sender as FrameworkElement)?.DataContext is TestStepPropertyRow row)
            {
                new EditTestStepPropertyWindow(TestStep, row.Metadata, propertyEditorProvider)
                {
                    Owner = Window.GetWindow(this),
                    Title = row.Metadata.DisplayName
                }.ShowDialog();
                FillStepProperties();
            }
        }

        private void AddKey_Click(object sender, RoutedEventArgs e)
        {
            new SelectKeyWindow(TestStep.SelectedKeys, TestStep.TestCase.TestSpecification.TestProject).ShowDialog();
        }
    }

    /// <summary>
    /// Eine Eigenschaft einer Schrittart mit ihrem angezeigten Wert
    /// </summary>
    public sealed class TestStepPropertyRow
    {
        public TestStepPropertyRow(ITestStepPropertyMetadata metadata, string value)
        {
            Metadata = metadata;
            Value = value;
        }

        public ITestStepPropertyMetadata Metadata { get; }

        public string Value { get; }
    }
}
