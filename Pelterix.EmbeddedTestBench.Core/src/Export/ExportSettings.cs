using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Export;

/// <inheritdoc cref="IExportSettings"/>
[DataContract(IsReference = true)]
public sealed class ExportSettings : IExportSettings
{
    [DataMember]
    public ExportFormat ExportFormat { get; set; }

    [DataMember]
    public bool CreateXsdSchema { get; set; }

    /// <summary>
    /// A null path is not written and comes back null on read.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public string? FastReportTemplateRelativePath { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? XsdSchemaRelativePath { get; set; }

    [DataMember(EmitDefaultValue = false)]
    public string? ExportTargetRelativePath { get; set; }

    public ExportSettings()
    { }

    public ExportSettings(ExportFormat exportFormat, bool createXsdSchema, string? fastReportTemplateRelativePath,
        string? xsdSchemaRelativePath, string exportTargetRelativePath)
    {
        ExportFormat = exportFormat;
        CreateXsdSchema = createXsdSchema;
        FastReportTemplateRelativePath = fastReportTemplateRelativePath;
        XsdSchemaRelativePath = xsdSchemaRelativePath;
        ExportTargetRelativePath = exportTargetRelativePath;
    }

    /// <summary>
    /// Paths compare ordinal and case-insensitive, so "Out\R.xml" equals "out\r.xml"; format and
    /// schema flag must match exactly.
    /// </summary>
    public bool Equals([AllowNull] IExportSettings other) => other is null ? false
        : ExportFormat == other.ExportFormat && CreateXsdSchema == other.CreateXsdSchema
            && string.Equals(FastReportTemplateRelativePath, other.FastReportTemplateRelativePath, StringComparison.OrdinalIgnoreCase)
            && string.Equals(XsdSchemaRelativePath, other.XsdSchemaRelativePath, StringComparison.OrdinalIgnoreCase)
            && string.Equals(ExportTargetRelativePath, other.ExportTargetRelativePath, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Any IExportSettings implementation can compare equal, not only this class.
    /// </summary>
    public override bool Equals(object? obj) => Equals(obj as IExportSettings);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        hash.Add(ExportFormat);
        hash.Add(CreateXsdSchema);
        // The comparers must match those in Equals, or settings equal up to case would hash
        // differently.
        hash.Add(FastReportTemplateRelativePath, StringComparer.OrdinalIgnoreCase);
        hash.Add(XsdSchemaRelativePath, StringComparer.OrdinalIgnoreCase);
        hash.Add(ExportTargetRelativePath, StringComparer.OrdinalIgnoreCase);
        return hash.ToHashCode();
    }
}
