using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

namespace Pelterix.EmbeddedTestBench.Core.UI.Controls.Properties;

/// <summary>
/// A property editor control found by its <see cref="PropertyEditorAttribute" />; it creates the
/// control with its edit value bound to a property.
/// </summary>
internal sealed class PropertyEditorMetadata : IPropertyEditorMetadata
{
    private readonly Type editorType;

    /// <summary>
    /// The static field marked with <see cref="PropertyEditorEditValueDependencyPropertyAttribute" />.
    /// </summary>
    private readonly DependencyProperty editValueDependencyProperty;

    public Guid EditorGuid { get; }

    public PropertyEditorMetadata(Type editorType, PropertyEditorAttribute propertyEditorAttribute)
    {
        this.editorType = editorType ?? throw new ArgumentNullException(nameof(editorType));
        ArgumentNullException.ThrowIfNull(propertyEditorAttribute);

        EditorGuid = propertyEditorAttribute.EditorGuid;
        editValueDependencyProperty = (DependencyProperty)editorType
            .GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
            .First(x => x.IsDefined(typeof(PropertyEditorEditValueDependencyPropertyAttribute), true))
            .GetValue(null)!;
    }

    /// <inheritdoc />
    public FrameworkElement CreatePropertyEditorWithBinding(object source, string propertyName)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentException.ThrowIfNullOrEmpty(propertyName);

        var editor = (FrameworkElement)Activator.CreateInstance(editorType)!;

        // A property without a public setter can only be shown (a two-way binding to it throws); its
        // collection content is still edited in place.
        var canWrite = source.GetType().GetProperty(propertyName)?.SetMethod?.IsPublic ?? false;
        var binding = new Binding(propertyName)
        {
            Source = source,
            Mode = canWrite ? BindingMode.TwoWay : BindingMode.OneWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            ValidatesOnExceptions = true,
        };
        editor.SetBinding(editValueDependencyProperty, binding);

        return editor;
    }
}
