using System.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.UI;

/// <summary>
/// Provides a localized display name for a property, looked up in a resource class.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class PropertyDisplayNameAttribute : Attribute
{
    public Type ResourceType { get; }

    public string ResourceKey { get; }

    public PropertyDisplayNameAttribute(Type resourceType, string resourceKey)
    {
        ResourceType = resourceType ?? throw new ArgumentNullException(nameof(resourceType));
        ResourceKey = resourceKey ?? throw new ArgumentNullException(nameof(resourceKey));
    }

    /// <summary>
    /// The localized display name of the property.
    /// </summary>
    public string LocalizedDisplayName()
    {
        var resourceManager = ResourceType.GetProperty("ResourceManager")!.GetValue(null) as ResourceManager;
        return resourceManager!.GetString(ResourceKey, Thread.CurrentThread.CurrentUICulture)!;
    }
}
