using System.Reflection;
using System.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Common;

/// <summary>
/// Provides localized display names
/// using an attribute and embedded resources.
/// </summary>
[AttributeUsage
(
    AttributeTargets.Field,
    AllowMultiple = false, 
    Inherited = false
)]
public sealed class DisplayNameResourceAttribute : Attribute
{
    /// <summary>
    /// <see cref="Type"/> of the resource file.
    /// Expecting it to have a 'ResourceManager' 'static' property getter.
    /// </summary>
    public Type ResourceType { get; }
    /// <summary>
    /// Resource key for the localized dispaly name.
    /// </summary>
    public string ResourceKey { get; }

    /// <summary>
    /// Creates a <see cref="DisplayNameResourceAttribute"/> instance.
    /// For <paramref name="resourceType"/> also see <see cref="ResourceType"/>.
    /// </summary>
    /// <exception cref="ArgumentNullException">
    /// Thrown if any parameter is <see langword="null"/>.
    /// </exception>
    public DisplayNameResourceAttribute(Type resourceType, string resourceKey)
    {
        // Instead of null-coalescing for the class properties, throw for 'null' values
        // to prevent subsequent 'NullReferenceException's at access time.
        ResourceType = resourceType ?? throw new ArgumentNullException(nameof(resourceType));
        // An empty key is accepted here; it only fails later, when the string is looked up.
        ResourceKey = resourceKey ?? throw new ArgumentNullException(nameof(resourceKey));
    }

    /// <summary>
    /// Gets the localized display name for the field the <see cref="DisplayNameResourceAttribute"/> is attached to.
    /// Expects <see cref="ResourceType"/> to have a <see langword="public"/> <see langword="static"/> property of type <see cref="ResourceManager"/>.
    /// </summary>
    /// <exception cref="NullReferenceException">
    /// Thrown if the 'ResourceManager' property or its getter cannot be found, or it does not return a <see cref="ResourceManager"/>.
    /// </exception>
    public string LocalizedDisplayName()
    {
        // GetProperty matches public members only, so a generated resource class whose
        // ResourceManager is internal yields null here. Invoke gets null as its target because the
        // getter is expected to be static.
        var resourceManager = ResourceType.GetProperty("ResourceManager")!.GetMethod!.Invoke(null, null) as ResourceManager;

        // GetString returns null when the key is missing in this culture and every fallback
        // culture, and the null-forgiving operator passes that null on to the caller. Missing
        // resources throw MissingManifestResourceException instead.
        return resourceManager!.GetString(ResourceKey, Thread.CurrentThread.CurrentUICulture)!;
    }
}
