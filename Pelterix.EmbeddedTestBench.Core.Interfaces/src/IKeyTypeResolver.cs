using System;
using System.Diagnostics.CodeAnalysis;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// An interface for implementing a key-type resolver for serialization.
/// </summary>
public interface IKeyTypeResolver<TKey>
{
    /// <summary>
    /// Checks if the provided Type is resolvable by this instance.
    /// </summary>
    /// <param name="value">The Type to resolve.</param>
    /// <returns>True, if resolvable, false otherwise.</returns>
    bool HasType(Type value);

    /// <summary>
    /// Tries to resolve the type from the provided key.
    /// </summary>
    /// <param name="key">The key to resolve the Type from.</param>
    /// <param name="resolvedType">If the resolution succeeds, this Type is not null, otherwise it will be null.</param>
    /// <returns>True, if resolution succeeds, false otherwise.</returns>
    bool TryResolveType(TKey key, [NotNullWhen(true)] out Type? resolvedType);

    /// <summary>
    /// Tries to resolve a key from the provided Type.
    /// </summary>
    /// <param name="type">The type to resolve the key from.</param>
    /// <param name="resolvedKey">If the resolution succeeds, this key is not null, otherwise it will be null.</param>
    /// <returns>True, if resolution succeeds, false otherwise.</returns>
    bool TryResolveKey(Type type, [NotNullWhen(true)] out TKey? resolvedKey);
}
