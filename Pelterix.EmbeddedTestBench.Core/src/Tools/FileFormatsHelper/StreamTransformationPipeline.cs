namespace Pelterix.EmbeddedTestBench.Core.Tools.FileFormatsHelper;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A pipeline that takes a stream and runs that stream through instructions (<see cref="Action{T1, T2}"/>).
/// </summary>
internal sealed class StreamTransformationPipeline : IDisposable
{
    /// <summary>
    /// Already disposed?
    /// </summary>
    private bool disposed = false;

    /// <summary>
    /// The transformation steps.
    /// </summary>
    private readonly List<Action<Stream, Stream>> transformationSteps;

    /// <summary>
    /// The intermediate streams.
    /// </summary>
    private readonly List<Stream> intermediateStreams;

    /// <summary>
    /// Initializes a new instance of the <see cref="StreamTransformationPipeline"/> class.
    /// </summary>
    public StreamTransformationPipeline()
    {
        transformationSteps = new List<Action<Stream, Stream>>();
        intermediateStreams = new List<Stream>();
    }

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the streams.
    /// </summary>
    /// <param name="disposing">Disposing?.</param>
    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Dispose intermediate streams
                intermediateStreams.ForEach(stream => stream.Dispose());
                // The lists are cleared so no disposed streams stay referenced; after this,
                // AddTransformationStep and ExecutePipeline throw ObjectDisposedException.
                intermediateStreams.Clear();
                transformationSteps.Clear();
            }

            // Set flag to avoid multiple disposal
            disposed = true;
        }
    }

    /// <summary>
    /// Finalize.
    /// </summary>
    ~StreamTransformationPipeline() => Dispose(false);

    /// <summary>
    /// Copies a stream from one to another.
    /// </summary>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="outputStream">The output stream.</param>
    private static void CopyStream(Stream inputStream, Stream outputStream)
    {
        // This reads from the input's current position in 4096-byte chunks until Read returns 0;
        // neither stream is rewound or flushed.
        byte[] buffer = new byte[4096];
        int bytesRead;

        while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
        {
            outputStream.Write(buffer, 0, bytesRead);
        }
    }

    /// <summary>
    /// Adds a transformation step.
    /// </summary>
    /// <param name="transformationAction">The transformation action.</param>
    /// <exception cref="ArgumentNullException">The action is null.</exception>
    /// <exception cref="ObjectDisposedException">The pipeline is already disposed.</exception>
    public void AddTransformationStep(Action<Stream, Stream> transformationAction)
    {
        if (transformationAction == null)
        {
            throw new ArgumentNullException(nameof(transformationAction));
        }

        // The null check comes before the disposed check, so a null action throws
        // ArgumentNullException even on a disposed pipeline.
        if (disposed)
        {
            throw new ObjectDisposedException(GetType().Name);
        }

        transformationSteps.Add(transformationAction);

        // Create and add an intermediate stream if needed
        for (int i = intermediateStreams.Count; i < transformationSteps.Count - 1; i++)
        {
            intermediateStreams.Add(new MemoryStream());
        }
    }

    /// <summary>
    /// Executes the pipeline.
    /// </summary>
    /// <param name="inputStream">The input stream.</param>
    /// <param name="outputStream">The output stream.</param>
    /// <exception cref="ArgumentNullException">Streams are null.</exception>
    /// <exception cref="ObjectDisposedException">The pipeline is already disposed.</exception>
    public void ExecutePipeline(Stream inputStream, Stream outputStream)
    {
        if (inputStream == null)
        {
            throw new ArgumentNullException(nameof(inputStream));
        }

        if (outputStream == null)
        {
            throw new ArgumentNullException(nameof(outputStream));
        }

        if (disposed)
        {
            throw new ObjectDisposedException(GetType().Name);
        }

        // Add an empty copy step if there are no transformations and just copy the input to the output
        if (transformationSteps.Count == 0)
        {
            // The copy step stays registered, so a step added after this call runs after the copy.
            AddTransformationStep(CopyStream);
        }

        for (int i = 0; i < transformationSteps.Count; i++)
        {
            Stream currentInput;

            // Not first step? Seek back to the beginning of the stream we've just filled with data in the last step
            if (i == 0)
            {
                // The caller's input is read from its current position and is never rewound here.
                currentInput = inputStream;
            }
            else
            {
                currentInput = intermediateStreams[i - 1];
                // The seek is needed because the previous step left this MemoryStream positioned
                // at its end.
                currentInput.Seek(0, SeekOrigin.Begin);
            }

            // Last step? Write the data to the output
            Stream currentOutput;

            if (i == transformationSteps.Count - 1)
            {
                // With a single step, the input goes straight to the output and no intermediate
                // stream is used.
                currentOutput = outputStream;
            }
            else
            {
                currentOutput = intermediateStreams[i];
                currentOutput.SetLength(0);
                currentOutput.Seek(0, SeekOrigin.Begin);
            }

            // The pipeline never disposes the caller's input or output; only the intermediate
            // streams are released in Dispose.
            transformationSteps[i](currentInput, currentOutput);
        }
    }
}
