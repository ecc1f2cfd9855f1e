/*
 * Scans the exported types of a given assembly once, in the constructor, and adds one cache entry
 * per PropertyEditorAttribute, keyed by that attribute's editor GUID. A type that carries several
 * attributes therefore produces several entries. Each attributed type must expose a public static
 * field marked with PropertyEditorEditValueDependencyPropertyAttribute, otherwise construction
 * fails. After construction, lookups are by GUID only.
 */
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Attributes.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.Properties;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers;

/// <summary>
///     Contains a record of all property editors, which are exported in a single assembly.
/// </summary>
public sealed class
    SingleAssemblyPropertyEditorProvider : IPropertyEditorProvider
{

    private readonly Dictionary<Guid, IPropertyEditorMetadata> cache;
    private readonly Assembly assembly;

    /// <summary>
    ///     Initiates a collection of all exported <see cref="Type" />s from the given <paramref name="assembly" />.
    /// </summary>
    /// <param name="assembly">The <see cref="Assembly" />, which exports the property editors.</param>
    /// <exception cref="ArgumentNullException">
    ///     If the given <paramref name="assembly" /> is <see langword="null" />.
    /// </exception>
    public SingleAssemblyPropertyEditorProvider(Assembly assembly)
    {
        // The null check runs before the cache is created, so a null assembly never reaches the
        // scan.
        this.assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));

        cache = new Dictionary<Guid, IPropertyEditorMetadata>();

        UpdateCache();
    }

    /// <inheritdoc />
    public bool ExistsInCache(Guid key)
    {
        return cache.ContainsKey(key);
    }

    /// <inheritdoc />
    public IPropertyEditorMetadata GetFromCache(Guid key)
    {
        if (cache.TryGetValue(key, out IPropertyEditorMetadata? propertyEditorMetadata))
        {
            return propertyEditorMetadata;
        }

        throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
    }

    private void UpdateCache()
    {
        // A type with no PropertyEditorAttribute gives an empty inner loop and adds nothing.
        foreach ((Type currentType, IEnumerable<PropertyEditorAttribute> allPropertyEditorAttributes) in
                 assembly.ExportedTypes
                     .Select(currentType => new
                     {
                         currentType, allPropertyEditorAttributes =
                             currentType.GetCustomAttributes<PropertyEditorAttribute>()
                     })
                     .Where(a => a.allPropertyEditorAttributes.Count() >= 0)
                     .Select(a =>
                         (a.currentType, a.allPropertyEditorAttributes)))
        {
            foreach (PropertyEditorAttribute propertyEditorAttribute in allPropertyEditorAttributes)
            {
                Guid id = propertyEditorAttribute.EditorGuid;
                // A GUID repeated across types, or across attributes on one type, throws
                // InvalidOperationException with the message formatted in the current thread's
                // culture.
                if (cache.ContainsKey(id))
                {
                    throw new InvalidOperationException(
                        string.Format(Thread.CurrentThread.CurrentCulture, ExceptionMessages.DuplicatePropertyEditorGuidFormat,
                            id));
                }

                // FlattenHierarchy combined with Static and Public also finds public static fields
                // declared on base classes. The check runs once per attribute, before anything for
                // that attribute is stored.
                if (!currentType.GetFields(BindingFlags.Static | BindingFlags.Public |
                                           BindingFlags.FlattenHierarchy).Where(x => x
                            .IsDefined(typeof(PropertyEditorEditValueDependencyPropertyAttribute), true))
                    .Any())
                {
                    throw new
                        InvalidOperationException(Resources
                            .StringLUT
                            .ERROR_EditorWithoutEditValueDependencyProperty);
                }

                // The indexer is safe here because a duplicate GUID has already thrown above.
                cache[id] = new PropertyEditorMetadata(currentType, propertyEditorAttribute);
            }
        }
    }
}
