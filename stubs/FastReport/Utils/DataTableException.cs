// Stand-in for the FastReport report renderer: the error raised when a data table named by the
// template is missing in the report's data (callers show "data source not found or template
// incompatible"). It derives from Exception only, because the callers catch IOException,
// ArgumentException and InvalidOperationException before it.
namespace FastReport.Utils;

/// <summary>
/// Thrown by <see cref="Report.Prepare"/> when a table of the template is not in the data source.
/// </summary>
public class DataTableException : Exception
{
    public DataTableException(string message)
        : base(message)
    {
    }
}
