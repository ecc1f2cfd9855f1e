using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.Enums;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.Resources;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model;

[DataContract(IsReference = true)]
public partial class PythonDetailResult : ModelBase, IDeepCopyable<PythonDetailResult>
{
    public event EventHandler<LineAddedEventArgs>? LineAdded
    {
        add => lineAddedHandler += value;
        remove => lineAddedHandler -= value;
    }

    public event EventHandler<HeaderReceivedEventArgs>? HeaderReceived
    {
        add => headerReceivedHandler += value;
        remove => headerReceivedHandler -= value;
    }


    public event EventHandler<EventArgs>? Reset
    {
        add => resetHandler += value;
        remove => resetHandler -= value;
    }

    public IReadOnlyList<ColumnHeader> Headers => headerElements.AsReadOnly();
    public IReadOnlyList<SinglePythonDataLine> Data => dataElements.AsReadOnly();

    /// <summary>
    /// Not a data member, so it is not serialized.
    /// </summary>
    public DetailViewType DetailViewType { get; set; }

    [DataMember]
    private readonly List<ColumnHeader> headerElements;

    [DataMember]
    private readonly List<SinglePythonDataLine> dataElements;

    private EventHandler<LineAddedEventArgs>? lineAddedHandler;
    private EventHandler<EventArgs>? resetHandler;
    private EventHandler<HeaderReceivedEventArgs>? headerReceivedHandler;

    public PythonDetailResult()
        : this(DetailViewType.None)
    {
    }

    public PythonDetailResult(DetailViewType detailViewType)
    {
        dataElements = new List<SinglePythonDataLine>();
        DetailViewType = detailViewType;
        headerElements = new List<ColumnHeader>();
    }

    private PythonDetailResult(IEnumerable<ColumnHeader> headerCollection, IEnumerable<SinglePythonDataLine> dataCollection, DetailViewType detailViewType)
    {
        ArgumentNullException.ThrowIfNull(headerCollection);
        ArgumentNullException.ThrowIfNull(dataCollection);

        headerElements = new List<ColumnHeader>(headerCollection);
        dataElements = new List<SinglePythonDataLine>(dataCollection);
        DetailViewType = detailViewType;
    }

    /// <summary>
    /// Matches each "[name, unit, colour]" group in the line, so "[Voltage, V, Red][Current, A,
    /// Blue]" gives two headers. Name may contain spaces; unit and colour may not.
    /// </summary>
    [GeneratedRegex(@"\[\s*(?<Header>[^,]+)\s*,\s*(?<Unit>[^\s,]+)\s*,\s*(?<Color>[^\s,]+)\s*\]")]
    private static partial Regex HeaderMetadataDetailsRegex();
    public PythonDetailResult CreateDeepCopy()
    {
        // New lists hold the same line objects as this instance. Subscribers are not carried over.
        return new PythonDetailResult(headerElements, dataElements, DetailViewType);
    }
    /// <summary>
    /// Get a string value collection of all data values added. 
    /// </summary>
    public IEnumerable<String[]> AllCurrentLineValues()
    {
        // Lazy; adding or clearing data while this is enumerated makes the list enumerator throw.
        foreach (SinglePythonDataLine data in dataElements)
        {
            yield return data.IndividualLineValues();
        }
    }

    /// <summary>
    /// Adds a new string line to the data collection. Invokes any subscribers. 
    /// </summary>
    public void AddData(string line)
    {
        SinglePythonDataLine singleLine = new(line);
        dataElements.Add(singleLine);
        // Raised after adding, so handlers already see the line in Data.
        lineAddedHandler?.Invoke(this, new LineAddedEventArgs(singleLine));
    }

    /// <summary>
    /// Resets all values and header collection. Invokes any subscribers
    /// </summary>
    public void ResetAll()
    {
        dataElements.Clear();
        headerElements.Clear();
        // Raised after both lists are empty.
        resetHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Parses a given string value into a data column header. Invokes any subscribers. 
    /// </summary>
    /// <param name="line">Line to parse</param>
    public void ParseHeaderAndUnit(string line)
    {
        ArgumentNullException.ThrowIfNull(line);

        MatchCollection matches = HeaderMetadataDetailsRegex().Matches(line);

        // Throws before touching the headers, so a malformed line keeps the previous headers.
        if (matches.Count == 0)
        {
            throw new ArgumentException(StringLUT.Exception_WrongHeader, nameof(line));
        }

        // A new header line replaces the earlier headers rather than appending.
        if (headerElements.Count > 0)
        {
            headerElements.Clear();
        }

        foreach (Match match in matches)
        {
            GroupCollection group = match.Groups;
            string header = group["Header"].Value;
            string unit = group["Unit"].Value;
            string colorAsString = group["Color"].Value;
            
            // An unknown colour name yields a colour with that name but all components zero.
            headerElements.Add(new ColumnHeader(header, System.Drawing.Color.FromName(colorAsString), unit));
        }

        // Handlers get a read-only view of the live list, which later header lines or ResetAll
        // change.
        headerReceivedHandler?.Invoke(this, new HeaderReceivedEventArgs(headerElements.AsReadOnly()));
    }
    
}
