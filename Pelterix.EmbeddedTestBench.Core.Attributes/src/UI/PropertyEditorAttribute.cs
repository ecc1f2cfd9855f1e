using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.UI;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.UI;

/// <summary>
/// Marks a control as the editor with the given GUID for properties that name it.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
public sealed class PropertyEditorAttribute : Attribute, IPropertyEditorAttribute
{
    /// <inheritdoc />
    public Guid EditorGuid { get; }

    public PropertyEditorAttribute(string editorGuid)
    {
        EditorGuid = Guid.Parse(editorGuid);
    }
}
