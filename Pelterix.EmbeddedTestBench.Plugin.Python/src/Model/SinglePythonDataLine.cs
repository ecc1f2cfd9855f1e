using System.Diagnostics.CodeAnalysis;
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
}
