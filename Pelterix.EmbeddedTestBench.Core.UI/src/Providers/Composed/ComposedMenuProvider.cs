using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.Composed;

/// <summary>
/// Combines the menu providers of the core and of the UI plugins, in constructor order.
/// </summary>
internal sealed class ComposedMenuProvider : IMenuProvider
{
    public IReadOnlyList<IMenuProvider> MenuProviders { get; }

    public ComposedMenuProvider(IEnumerable<IMenuProvider> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection));
        }

        MenuProviders = new List<IMenuProvider>(collection.Where(provider => provider != null)).AsReadOnly();
    }
}
