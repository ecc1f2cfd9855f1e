using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.Properties;

/// <summary>
/// Shows the given properties of a test step type, each with its name and the editor registered
/// under its editor GUID.
/// </summary>
public sealed class TestStepTypePropertyControl : UserControl
{
    /// <exception cref="ArgumentNullException">If any parameter is <see langword="null" />.</exception>
    public TestStepTypePropertyControl(IPropertyEditorProvider propertyEditorProvider,
        IEnumerable<ITestStepPropertyMetadata> properties, ITestStepType testStepType)
    {
        ArgumentNullException.ThrowIfNull(propertyEditorProvider);
        ArgumentNullException.ThrowIfNull(properties);
        ArgumentNullException.ThrowIfNull(testStepType);

        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        foreach (var property in properties)
        {
            var row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var label = new Label { Content = property.DisplayName, ToolTip = property.Description, VerticalAlignment = VerticalAlignment.Top };
            Grid.SetRow(label, row);
            grid.Children.Add(label);

            // A deferred value is set at run time; an editor GUID nobody registered gets the empty
            // editor.
            FrameworkElement editor = property.HasDeferredValue
                ? new DeferredControl()
                : propertyEditorProvider.ExistsInCache(property.EditorGuid)
                    ? propertyEditorProvider.GetFromCache(property.EditorGuid).CreatePropertyEditorWithBinding(testStepType, property.Name)
                    : new NullControl();
            editor.Margin = new Thickness(2);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
        }

        Content = grid;
    }
}
