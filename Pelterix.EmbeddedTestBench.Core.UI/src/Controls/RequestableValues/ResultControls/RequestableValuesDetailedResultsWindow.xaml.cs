using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues.ResultControls;

/// <summary>
/// Shows the values the tester entered in a request values step.
/// </summary>
internal sealed partial class RequestableValuesDetailedResultsWindow
{
    [ResultDetailsValueDependencyProperty]
    public static readonly DependencyProperty DetailsValueDependencyProperty =
        DependencyProperty.Register(
            nameof(DetailsValue),
            typeof(RequestValuesTestStepType),
            typeof(RequestableValuesDetailedResultsWindow),
            new PropertyMetadata(null));

    public RequestValuesTestStepType DetailsValue
    {
        get => (RequestValuesTestStepType)GetValue(DetailsValueDependencyProperty);
        set => SetValue(DetailsValueDependencyProperty, value);
    }

    public string WindowTitle { get; }

    public IReadOnlyList<IRequestableValue> RequestableValues { get; }

    public RequestableValuesDetailedResultsWindow(IEnumerable<IRequestableValue> requestableValues, Window owner, string windowTitle)
    {
        Owner = owner;
        WindowTitle = windowTitle;
        RequestableValues = new List<IRequestableValue>(requestableValues).AsReadOnly();

        // Set before InitializeComponent so the ElementName bindings find them.
        InitializeComponent();
    }
}
