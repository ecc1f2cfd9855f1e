using System.Reflection;
using System.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Common;

/// <summary>
/// Base of the attributes whose display name and description are looked up by key in a resource
/// class (a generated class with a static 'ResourceManager' property).
/// </summary>
public abstract class ResourceLocalizedAttribute : Attribute
{
    /// <summary>
    /// <see cref="Type"/> of the resource file.
    /// </summary>
    public Type? DisplayNameResourceType { get; set; }

    /// <summary>
    /// Resource key of the display name.
    /// </summary>
    public string? DisplayNameResourceKey { get; set; }

    /// <summary>
    /// Resource key of the description.
    /// </summary>
    public string? DescriptionResourceKey { get; set; }

    /// <summary>
    /// The localized display name; the key itself when no resource type or text is found.
    /// </summary>
    public string LocalizedDisplayName() => LookUp(DisplayNameResourceKey);

    /// <summary>
    /// The localized description; the key itself when no resource type or text is found.
    /// </summary>
    public string LocalizedDescription() => LookUp(DescriptionResourceKey);

    /// <summary>
    /// The resource manager of <see cref="DisplayNameResourceType"/>, or null; generated classes
    /// may make it internal (e.g. the Digistant plugin's StringLUT).
    /// </summary>
    protected ResourceManager? GetResourceManager()
        => DisplayNameResourceType?.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as ResourceManager;

    private string LookUp(string? key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        return GetResourceManager()?.GetString(key, Thread.CurrentThread.CurrentUICulture) ?? key;
    }
}
