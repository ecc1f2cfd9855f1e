using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.Model;


[DataContract(IsReference = true)]
public sealed class SinglePythonDataLine
{
    [DataMember]
    public string? Line { get; private set; }

    [MemberNotNullWhen(false, "Line")]
    public bool IsNullOrWhiteSpace => string.IsNullOrWhiteSpace(Line);

    private static readonly string[] dataSeparator = new[] { "\t" };

    public SinglePythonDataLine(string line)
    {
        Line = line;
    }

    public string[] IndividualLineValues()
    {
        // A null, empty or whitespace line yields no values.
        if (IsNullOrWhiteSpace)
        {
            return Array.Empty<string>();
        }

        // Empty fields are dropped, so "1\t\t2" gives two values.
        return Line.Split(dataSeparator, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Whether the line holds at least count values and the first count of them are
    /// invariant-culture numbers, so it can be drawn as one point in each of count graph columns.
    /// </summary>
    public bool HasGraphValues(int count)
    {
        string[] values = IndividualLineValues();
        return values.Length >= count && values.Take(count).All(value => double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _));
    }
}
