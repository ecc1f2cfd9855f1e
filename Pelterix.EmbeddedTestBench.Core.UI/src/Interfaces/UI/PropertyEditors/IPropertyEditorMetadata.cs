using System.Windows;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

/// <summary>
/// Describes one property editor control and creates it bound to a property.
/// </summary>
public interface IPropertyEditorMetadata
{
    /// <summary>
    /// Creates the editor with its edit value bound two-way to <paramref name="propertyName" /> of
    /// <paramref name="source" />.
    /// </summary>
    FrameworkElement CreatePropertyEditorWithBinding(object source, string propertyName);
}
