using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Model.StepTypes;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Controls.DetailViews;

/// <summary>
/// Interaction logic for StringResultEditor.xaml
/// </summary>
public partial class StringResultEditor : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StringResultEditor" /> class.
    /// </summary>
    public StringResultEditor()
    {
        InitializeComponent();

        // Bindings in the XAML resolve against this control, so they can reach DetailsValue and
        // TestStep directly.
        DataContext = this;
    }

    /// <summary>
    /// Identifies the <see cref="DependencyProperty" /> that indicates the details for the string result.
    /// </summary>
    [ResultDetailsValueDependencyProperty]
    public static readonly DependencyProperty DetailsValueDependencyProperty = DependencyProperty.Register(
        nameof(DetailsValue), typeof(DoSampleWithDetailStep), typeof(StringResultEditor));

    /// <summary>
    /// Gets or sets the details value from the XAML.
    /// </summary>
    public DoSampleWithDetailStep DetailsValue
    {
        get => (DoSampleWithDetailStep)GetValue(DetailsValueDependencyProperty);
        set => SetValue(DetailsValueDependencyProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="DependencyProperty" /> that indicates the test step to display.
    /// </summary>
    [ResultTestStepDependencyProperty]
    public static readonly DependencyProperty TestStepDependencyProperty = DependencyProperty.Register(
        nameof(TestStep), typeof(TestStepExecution), typeof(StringResultEditor));

    /// <summary>
    /// Gets or sets the test step being displayed.
    /// </summary>
    /// <value>The test step.</value>
    public TestStepExecution TestStep
    {
        get => (TestStepExecution)GetValue(TestStepDependencyProperty);
        set => SetValue(TestStepDependencyProperty, value);
    }
}
