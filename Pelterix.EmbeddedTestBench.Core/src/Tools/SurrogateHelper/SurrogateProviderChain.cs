using System;
using System.Collections.Generic;
using System.Linq;

using Pelterix.EmbeddedTestBench.Core.Interfaces;

namespace Pelterix.EmbeddedTestBench.Core.Tools.SurrogateHelper;

/// <summary>
/// Chains <see cref="ICustomSerializationSurrogateProvider"/> to one provider.
/// </summary>
internal sealed class SurrogateProviderChain : ICustomSerializationSurrogateProvider
{
    /// <summary>
    /// The providers used in this chain.
    /// </summary>
    private readonly List<ICustomSerializationSurrogateProvider> serializationSurrogateProviders;

    /// <summary>
    /// Initializes a new instance of the <see cref="SurrogateProviderChain"/> class using the given
    /// <paramref name="surrogateProviderCollection"/> as chain.
    /// </summary>
    /// <param name="surrogateProviderCollection">The surrogate providers.</param>
    public SurrogateProviderChain(IEnumerable<ICustomSerializationSurrogateProvider> surrogateProviderCollection)
    {
        if (surrogateProviderCollection == null)
            throw new ArgumentNullException(nameof(surrogateProviderCollection));

        // The providers are copied once, so later changes to the caller's collection are not seen.
        // Their order is kept, and order decides which provider wins.
        this.serializationSurrogateProviders = new List<ICustomSerializationSurrogateProvider>(surrogateProviderCollection);
    }

    /// <inheritdoc />
    public bool IsSerializationSurrogate(Type typeToDeserialize)
    {
        if (typeToDeserialize == null)
            throw new ArgumentNullException(nameof(typeToDeserialize));

        // True if any provider claims the type.
        return this.serializationSurrogateProviders.Any(provider => provider.IsSerializationSurrogate(typeToDeserialize));
    }

    /// <inheritdoc />
    public bool NeedsSerializationSurrogate(Type typeToSerialize)
    {
        if (typeToSerialize == null)
            throw new ArgumentNullException(nameof(typeToSerialize));

        return this.serializationSurrogateProviders.Any(provider => provider.NeedsSerializationSurrogate(typeToSerialize));
    }

    /// <inheritdoc />
    public object GetDeserializedObject(object obj, Type targetType)
    {
        // obj must not be null. The first provider that claims obj's runtime type is used; when
        // two providers claim the same type, the earlier one wins. If none claims it, obj is
        // returned unchanged.
        var used = this.serializationSurrogateProviders.FirstOrDefault(provider => provider.IsSerializationSurrogate(obj.GetType()));
        return used == null ? obj : used.GetDeserializedObject(obj, targetType);
    }

    /// <inheritdoc />
    public object GetObjectToSerialize(object obj, Type targetType)
    {
        // Same first-match rule as on deserialisation, but using NeedsSerializationSurrogate.
        var used = this.serializationSurrogateProviders.FirstOrDefault(provider => provider.NeedsSerializationSurrogate(obj.GetType()));
        return used == null ? obj : used.GetObjectToSerialize(obj, targetType);
    }

    /// <inheritdoc />
    public Type GetSurrogateType(Type type)
    {
        // Uses the same test as GetObjectToSerialize, so the reported type matches the object that
        // provider produces.
        var used = this.serializationSurrogateProviders.FirstOrDefault(provider => provider.NeedsSerializationSurrogate(type));
        return used == null ? type : used.GetSurrogateType(type);
    }
}
