namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;

/// <summary>
/// A Class that represents a column header of the detail data
/// </summary>
[DataContract(IsReference = true)]
public sealed class ColumnHeader
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnHeader"/> class.
    /// </summary>
    /// <param name="header">Name of the Header.</param>
    /// <param name="color">Color of the Header.</param>
    /// <param name="unit">Unit of the Header.</param>
    public ColumnHeader(string? header, Color color, string? unit)
    {
        this.Header = header;
        this.GraphColor = color;
        this.Unit = unit;
    }

    /// <summary>
    /// Gets the name of the column as <see cref="string"/>.
    /// </summary>
    [DataMember]
    public string? Header { get; private set; }

    /// <summary>
    /// Gets the color of the Column as <see cref="Color"/>.
    /// </summary>
    [DataMember]
    public Color GraphColor { get; private set; }

    /// <summary>
    /// Gets the unit of the data column as <see cref="string"/>.
    /// </summary>
    [DataMember]
    public string? Unit { get; private set; }
}
