using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.Composed;

/// <summary>
/// Combines property editor providers: the first provider, in constructor order, that knows an
/// editor GUID answers.
/// </summary>
internal sealed class ComposedPropertyEditorProvider : IPropertyEditorProvider
{
    private readonly List<IPropertyEditorProvider> savedPropertyEditorProviders;

    public ComposedPropertyEditorProvider(IEnumerable<IPropertyEditorProvider> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection));
        }

        savedPropertyEditorProviders = new List<IPropertyEditorProvider>(collection.Where(provider => provider != null));
    }

    public bool ExistsInCache(Guid key) => savedPropertyEditorProviders.Any(provider => provider.ExistsInCache(key));

    /// <summary>
    /// <see langword="null" /> for an editor GUID no provider knows: the editor and hardware pages
    /// then show the empty editor.
    /// </summary>
    public IPropertyEditorMetadata GetFromCache(Guid key) =>
        savedPropertyEditorProviders.FirstOrDefault(provider => provider.ExistsInCache(key))?.GetFromCache(key);
}
