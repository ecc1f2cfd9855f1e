using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;

using System;

namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

/// <summary>
/// A generic file reader using a <see cref="FileWriterPluginDataContractResolver"/> that assumes that it is dealing with the latest version.
/// <typeparamref name="T"/> must be a data contract serializable type.
/// </summary>
/// <typeparam name="T">The aggregate type for reading.</typeparam>
internal sealed class FileReaderWithResolver<T> : FileReaderBase<T>
    where T : class, ICanBeDirty
{
    /// <summary>
    /// The data contract resolver supplied by the ETB.
    /// </summary>
    private readonly FileWriterPluginDataContractResolver dataContractResolver;

    /// <inheritdoc />
    public override bool IsLatest => true;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileReaderWithResolver{T}"/> class.
    /// </summary>
    /// <param name="pluginLoader">The plugin loader.</param>
    /// <param name="additionalSurrogates">An additional surrogates that will be used to serialize/deserialize an object.</param>
    public FileReaderWithResolver(IInternalPluginLoader pluginLoader, ICustomSerializationSurrogateProvider additionalSurrogates)
        : base(pluginLoader, additionalSurrogates)
    {
        if (pluginLoader == null)
            throw new ArgumentNullException(nameof(pluginLoader));

        this.dataContractResolver = new FileWriterPluginDataContractResolver(pluginLoader);
    }

    /// <inheritdoc />
    protected override DataContractSerializer CreateDataContractSerializer()
    {
        // The unlimited item count allows large projects. Extension data is kept for types that
        // support it. PreserveObjectReferences keeps shared and circular references as single
        // instances, so files must carry reference ids.
        var settings = new DataContractSerializerSettings
        {
            MaxItemsInObjectGraph = int.MaxValue,
            IgnoreExtensionDataObject = false,
            PreserveObjectReferences = true,
            DataContractResolver = dataContractResolver,
        };

        var format = new DataContractSerializer(typeof(T), settings);
        // The surrogate provider has to be attached to each new serializer, since settings do not
        // carry it.
        format.SetSerializationSurrogateProvider(this.customSerializationSurrogateProvider);

        return format;
    }
}
