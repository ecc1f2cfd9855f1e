using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
/// <summary>
/// Holds values fixed by the caller, unlike HardwarePropertyMetadata, which reads them from a
/// property's attribute.
/// </summary>
public sealed class SimpleHardwarePropertyMetadata : IHardwarePropertyMetadata
{
    public Guid EditorGuid { get; }
    public string Name { get; }
    public bool HasDeferredValue { get; }
    [Localizable(true)]
    public string DisplayName { get; }
    [Localizable(true)]
    public string Description { get; }

    /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/> or
    /// <paramref name="displayName"/> is <see langword="null"/> or <paramref name="description"/> is <see langword="null"/></exception>
    public SimpleHardwarePropertyMetadata(Guid editorGuid, string name, bool hasDeferredValue, [Localizable(true)] string displayName,
        [Localizable(true)] string description)
    {
        // Any GUID is accepted, including Guid.Empty.
        EditorGuid = editorGuid;
        Name = name ?? throw new ArgumentNullException(nameof(name));
        HasDeferredValue = hasDeferredValue;
        DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        Description = description ?? throw new ArgumentNullException(nameof(description));
    }

    /// <summary>
    /// Every member is a value or an immutable string, so the copy matches field for field.
    /// </summary>
    public IHardwarePropertyMetadata CreateDeepCopy() => new SimpleHardwarePropertyMetadata(EditorGuid, Name, HasDeferredValue, DisplayName, Description);
}
