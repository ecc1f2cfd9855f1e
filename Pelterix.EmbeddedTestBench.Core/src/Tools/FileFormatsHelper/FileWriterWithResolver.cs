namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

using System;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;

using ProjectFileSaveOptions = Pelterix.EmbeddedTestBench.Core.Enums.Enums.ProjectFileSaveOptions;

/// <summary>
/// File writer that supports plugin fallback type resolution.
/// Takes extra data contract surrogates for versioning extremely complex types.
/// </summary>
/// <typeparam name="T">The object type of the writer.</typeparam>
internal sealed class FileWriterWithResolver<T> : FileWriterBase<T>
    where T : class, ICanBeDirty
{
    /// <summary>
    /// The data contract resolver.
    /// </summary>
    private readonly FileWriterPluginDataContractResolver dataContractResolver;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWriterWithResolver{T}"/> class.
    /// </summary>
    /// <param name="pluginLoader">The plugin loader.</param>
    /// <param name="additionalSurrogates">Additional serialization surrogates.</param>
    public FileWriterWithResolver
        (IInternalPluginLoader pluginLoader, ICustomSerializationSurrogateProvider additionalSurrogates)
        : this(pluginLoader, ProjectFileSaveOptions.None, additionalSurrogates)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWriterWithResolver{T}"/> class.
    /// </summary>
    /// <param name="pluginLoader">The plugin loader.</param>
    /// <param name="saveOptions">The save options.</param>
    /// <param name="additionalSurrogates">Additional serialization surrogates.</param>
    /// <exception cref="ArgumentNullException"><paramref name="pluginLoader"/> is <see langword="null"/>.</exception>
    public FileWriterWithResolver
        (IInternalPluginLoader pluginLoader, ProjectFileSaveOptions saveOptions, ICustomSerializationSurrogateProvider additionalSurrogates)
        : base(pluginLoader, saveOptions, additionalSurrogates)
    {
        // This check runs only after the base constructor has already received the same argument.
        if (pluginLoader is null)
        {
            throw new ArgumentNullException(nameof(pluginLoader));
        }

        // One resolver is created per writer and shared by every serializer this writer creates.
        dataContractResolver = new FileWriterPluginDataContractResolver(pluginLoader);
    }

    /// <summary>
    /// Creates the data contract serializer.
    /// </summary>
    /// <returns>The serializer.</returns>
    protected override DataContractSerializer CreateDataContractSerializer()
    {
        // PreserveObjectReferences writes id and reference markers so shared and cyclic references
        // survive a round trip. IgnoreExtensionDataObject set to false keeps unknown elements for
        // types implementing IExtensibleDataObject. MaxItemsInObjectGraph set to int.MaxValue
        // lifts the default limit on object count.
        DataContractSerializerSettings settings = new()
        {
            MaxItemsInObjectGraph = int.MaxValue,
            IgnoreExtensionDataObject = false,
            PreserveObjectReferences = true,
            DataContractResolver = dataContractResolver
        };

        // Only T is declared up front; every other type in the graph is named through the
        // resolver.
        DataContractSerializer serializer = new(typeof(T), settings);
        // The surrogate provider is set after construction and works alongside the resolver for
        // every type the serializer writes or reads.
        serializer.SetSerializationSurrogateProvider(customSerializationSurrogateProvider);

        return serializer;
    }
}
