using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;
using Pelterix.EmbeddedTestBench.Core.Resources;

using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

/// <summary>
/// Common implementations and base functionalities of the <see cref="IFileWriter{T}"/>.
/// </summary>
/// <typeparam name="T">The type of the object that can be written.</typeparam>
internal abstract partial class FileWriterBase<T> : IFileWriter<T>
    where T : class, ICanBeDirty
{
    /// <summary>
    /// Gets the surrogate provider supplied by the test plan.
    /// </summary>
    protected readonly ICustomSerializationSurrogateProvider customSerializationSurrogateProvider;

    /// <inheritdoc />
    public ProjectFileSaveOptions SaveOptions { get; set; }

    /// <summary>
    /// Gets the underlying data contract that performs the serialization/deserialization.
    /// </summary>
    /// <returns>The serializer.</returns>
    protected abstract DataContractSerializer CreateDataContractSerializer();

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWriterBase{T}"/> class.
    /// </summary>
    /// <param name="pluginsManager">The plugin loader.</param>
    /// <param name="saveOptions">The file save options.</param>
    /// <param name="additionalSurrogates">An additional surrogates that will be used to serialize/deserialize an object.</param>
    protected FileWriterBase(ILoadedPluginsManager pluginsManager, ProjectFileSaveOptions saveOptions, ICustomSerializationSurrogateProvider additionalSurrogates)
    {
        if (pluginsManager == null)
            throw new ArgumentNullException(nameof(pluginsManager));

        // SaveOptions can be changed later and is read again on every Save.
        this.SaveOptions = saveOptions;
        this.customSerializationSurrogateProvider = pluginsManager.GetSerializationSurrogateProvider(additionalSurrogates);
    }

    /// <summary>
    /// Copies the input stream to the output stream.
    /// </summary>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="outputStream">The output stream.</param>
    private static void CopyStream(Stream inputStream, Stream outputStream)
    {
        // A read may return fewer than 4096 bytes, so only n bytes are written; the loop stops
        // when Read returns 0.
        byte[] bytes = new byte[4096];
        int n;
        while ((n = inputStream.Read(bytes, 0, bytes.Length)) > 0)
        {
            outputStream.Write(bytes, 0, n);
        }
    }

    /// <summary>
    /// Reads the <paramref name="inputStream" /> and compresses the bytes it reads into <paramref name="outputStream"/>.
    /// </summary>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="outputStream">The output stream.</param>
    private static void CompressStream(Stream inputStream, Stream outputStream)
    {
        // Disposing the DeflateStream at the end of the method writes the final compressed block;
        // leaveOpen keeps outputStream usable for later steps.
        using var compressionStream = new DeflateStream(outputStream, CompressionMode.Compress, leaveOpen: true);
        CopyStream(inputStream, compressionStream);
    }

    /// <inheritdoc />
    public void Save(T valueToSave, Stream outputStream)
    {
        if (valueToSave == null)
            throw new ArgumentNullException(nameof(valueToSave));

        if (outputStream == null)
            throw new ArgumentNullException(nameof(outputStream));

        if (!outputStream.CanWrite)
            throw new ArgumentException(ExceptionMessages.StreamCannotWrite, nameof(outputStream));

        // SetLength below needs a seekable stream.
        if (!outputStream.CanSeek)
            throw new ArgumentException(ExceptionMessages.StreamCannotSeek, nameof(outputStream));

        var writer = CreateDataContractSerializer();

        //discard old values inside the stream
        outputStream.SetLength(0);
        // The XML is built in memory first, so the transformation steps get the complete document.
        using var bufferStream = new MemoryStream();

        using (StreamTransformationPipeline pipeline = new())
        {
            // The compression step is added before the encryption step.
            if (this.SaveOptions.HasFlag(ProjectFileSaveOptions.Compressed))
                pipeline.AddTransformationStep(CompressStream);

            if (this.SaveOptions.HasFlag(ProjectFileSaveOptions.Encrypted))
                pipeline.AddTransformationStep(EncryptStream);

            // ownsStream: false lets disposal flush the XML without closing bufferStream, which is
            // rewound and read next.
            using (var xmlWriter = XmlDictionaryWriter.CreateTextWriter(bufferStream, Encoding.UTF8, ownsStream: false))
            {
                writer.WriteObject(xmlWriter, valueToSave);
            }

            // Rewinding is required, otherwise the pipeline would read nothing from the buffer.
            bufferStream.Position = 0;
            pipeline.ExecutePipeline(bufferStream, outputStream);
        }

        // The dirty state is cleared only after the whole pipeline has run; an exception leaves
        // the item dirty.
        valueToSave.RemoveDirtyState();
    }
}
