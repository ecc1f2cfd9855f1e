using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Reflection;
using System.Runtime.Loader;

namespace Pelterix.EmbeddedTestBench.Core.Model.Plugin;

/// <summary>
/// This class loads the plugin depending on the plugins version
/// and its dependencies.
/// </summary>
internal sealed class PluginLoadContext : AssemblyLoadContext
{
    /// <summary>
    /// Used to load the plugin with its version.
    /// </summary>
    private readonly AssemblyDependencyResolver resolver;

    /// <summary>
    /// Initializes a new instance of the class <see cref="PluginLoadContext"/>,
    /// </summary>
    /// <param name="pluginPath">The plugin path.</param>
    /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="pluginPath"/> is null.</exception>
    /// <exception cref="System.ArgumentException">Thrown if the <paramref name="pluginPath"/> is an empty string or whitespaces.</exception>
    /// <exception cref="System.ArgumentException">Thrown if the <paramref name="pluginPath"/> is not rooted.</exception>
    public PluginLoadContext(string pluginPath)
    {
        // Null, blank and relative paths are rejected because the dependency resolver works from
        // the plugin's absolute location.
        ArgumentNullException.ThrowIfNull(pluginPath);

        if (string.IsNullOrWhiteSpace(pluginPath))
        {
            throw new ArgumentException(ExceptionMessages.ThisStringIsEmptyOrContainsOnlyWhiteSpaces, nameof(pluginPath));
        }

        if (!Path.IsPathRooted(pluginPath))
        {
            throw new ArgumentException(ExceptionMessages.FilePathNotRooted, nameof(pluginPath));
        }

        resolver = new AssemblyDependencyResolver(pluginPath);
    }

    /// <summary>
    /// Tries to load the needed assembly of the plugin.
    /// </summary>
    /// <param name="assemblyName">Name of the assembly.</param>
    /// <returns>Returns the needed assembly or null.</returns>
    protected override Assembly Load(AssemblyName assemblyName)
    {
        // A null result leaves the assembly to the default context, so shared assemblies resolve
        // to the host's copies.
        var assemblyPath = resolver.ResolveAssemblyToPath(assemblyName);

        return assemblyPath != null ? LoadFromAssemblyPath(assemblyPath) : null;
    }

    protected override nint LoadUnmanagedDll(string unmanagedDllName)
    {
        // Returning IntPtr.Zero leaves unresolved native libraries to the default search.
        var libraryPath = resolver.ResolveUnmanagedDllToPath(unmanagedDllName);

        return libraryPath != null ? LoadUnmanagedDllFromPath(libraryPath) : IntPtr.Zero;
    }
}
