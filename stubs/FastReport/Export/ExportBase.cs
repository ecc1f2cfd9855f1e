// Stand-in for the FastReport report renderer: the base of the exports that write a prepared
// report to a stream.
namespace FastReport.Export;

/// <summary>
/// Writes the pages of a prepared report; see <see cref="Report.Export"/>.
/// </summary>
public abstract class ExportBase : IDisposable
{
    internal abstract void Write(Report report, Stream stream);

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
