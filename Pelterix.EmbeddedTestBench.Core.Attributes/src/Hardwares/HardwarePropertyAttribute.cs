using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;

/// <summary>
/// Marks a property of a hardware type as a setting, edited by the editor with the given GUID.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class HardwarePropertyAttribute : ResourceLocalizedAttribute, IHardwarePropertyAttribute
{
    /// <inheritdoc />
    public Guid ID { get; }

    /// <inheritdoc />
    public Guid EditorGuid { get; }

    /// <inheritdoc />
    public bool HasDeferredValue { get; set; }

    public HardwarePropertyAttribute(string id, string editorGuid)
    {
        ID = Guid.Parse(id);
        EditorGuid = Guid.Parse(editorGuid);
    }
}
