using System.IO;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tools;

/// <summary>
/// Writes an item of type <typeparamref name="T"/> to a stream.
/// </summary>
public interface IFileWriter<in T>
{
    ProjectFileSaveOptions SaveOptions { get; set; }

    void Save(T valueToSave, Stream outputStream);
}
