using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers;

/// <summary>
/// The menu entries exported by a single assembly.
/// </summary>
public sealed class SingleAssemblyMenuProvider : IMenuProvider
{
    /// <summary>
    /// The assembly whose menu entries this provider stands for.
    /// </summary>
    public Assembly Assembly { get; }

    /// <exception cref="ArgumentNullException">
    ///     If the given <paramref name="assembly" /> is <see langword="null" />.
    /// </exception>
    public SingleAssemblyMenuProvider(Assembly assembly)
    {
        Assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
    }
}
