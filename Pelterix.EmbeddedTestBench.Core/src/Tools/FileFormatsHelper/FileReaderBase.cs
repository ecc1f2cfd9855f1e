using System;
using System.IO;
using System.Runtime.Serialization;

using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

/// <summary>
/// Common implementations and base functionalities of the <see cref="IFileReader{T}"/>.
/// </summary>
/// <typeparam name="T">The type of the object that can be read.</typeparam>
internal abstract class FileReaderBase<T> : IFileReader<T>
    where T : class, ICanBeDirty
{
    /// <summary>
    /// Gets the surrogate provider supplied by the test plan.
    /// </summary>
    protected readonly ICustomSerializationSurrogateProvider customSerializationSurrogateProvider;

    /// <inheritdoc />
    public abstract bool IsLatest { get; }

    /// <summary>
    /// Gets the underlying data contract that performs the serialization/deserialization.
    /// </summary>
    /// <returns>The serializer.</returns>
    protected abstract DataContractSerializer CreateDataContractSerializer();

    /// <summary>
    /// Initializes a new instance of the <see cref="FileReaderBase{T}"/> class.
    /// </summary>
    /// <param name="pluginsManager">The plugin loader.</param>
    /// <param name="additionalSurrogates">An additional surrogates that will be used to serialize/deserialize an object.</param>
    protected FileReaderBase(ILoadedPluginsManager pluginsManager, ICustomSerializationSurrogateProvider additionalSurrogates)
    {
        if (pluginsManager == null)
            throw new ArgumentNullException(nameof(pluginsManager));

        // The provider is fetched once per reader and reused for every serializer this reader
        // creates.
        this.customSerializationSurrogateProvider = pluginsManager.GetSerializationSurrogateProvider(additionalSurrogates);
    }

    /// <summary>
    /// Loads an object from a stream.
    /// </summary>
    /// <param name="inputStream">The input stream.</param>
    /// <returns>The object.</returns>
    private T LoadInternal(Stream inputStream)
    {
        // A new serializer is created for every load.
        var reader = CreateDataContractSerializer();

        // `as T` yields null when the root object is of another type; RemoveDirtyState then
        // throws, and Load rethrows that as InvalidDataException.
        var result = reader.ReadObject(inputStream) as T;

        // A just-loaded item reports no unsaved changes.
        result.RemoveDirtyState();
        return result;
    }

    /// <summary>
    /// Attempts to load an object of type <typeparamref name="T"/> from the given stream.
    /// </summary>
    /// <param name="inputStream">The stream used for loading.</param>
    /// <exception cref="ArgumentNullException"> if <paramref name="inputStream"/> is <see langword="null" />.</exception>
    /// <exception cref="ArgumentException"> if <paramref name="inputStream"/> cannot be read. </exception>
    /// <exception cref="ArgumentException"> if <paramref name="inputStream"/> cannot be seeked. </exception>
    /// <exception cref="InvalidDataException"> if the given stream contains invalid data or of <typeparamref name="T"/> cannot be
    /// read with this FileReader.</exception>
    /// <returns>The loaded object.</returns>
    public T Load(Stream inputStream)
    {
        ArgumentNullException.ThrowIfNull(inputStream);

        if (!inputStream.CanRead)
            throw new ArgumentException(ExceptionMessages.StreamCannotRead, nameof(inputStream));

        // Seeking is required because the same stream may already sit at its end after an earlier
        // load or save.
        if (!inputStream.CanSeek)
            throw new ArgumentException(ExceptionMessages.StreamCannotSeek, nameof(inputStream));

        inputStream.Seek(0, SeekOrigin.Begin);

        try
        {
            return this.LoadInternal(inputStream);
        }
        catch (InvalidDataException)
        {
            // An InvalidDataException passes through unchanged, so it is never wrapped twice.
            throw;
        }
        catch (Exception exception)
        {
            // Every other failure becomes WrongFileFormat, with the original exception kept as the
            // inner exception.
            throw new InvalidDataException(ExceptionMessages.WrongFileFormat, exception);
        }
    }
}
