using System.IO;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

/// <summary>
/// Reads an item of type <typeparamref name="T"/> from a stream.
/// </summary>
public interface IFileReader<out T>
{
    /// <summary>
    /// Whether the reader reads the latest file format.
    /// </summary>
    bool IsLatest { get; }

    T Load(Stream inputStream);
}
