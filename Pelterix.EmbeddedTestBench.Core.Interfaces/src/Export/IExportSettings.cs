/*
 * Export configuration held by a project or a plan: the output format, whether an XSD schema is
 * created, and the template, schema and target paths, all kept as relative paths. The contract
 * also requires equality between settings objects.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

public interface IExportSettings : IEquatable<IExportSettings>
{
    ExportFormat ExportFormat { get; set; }
    bool CreateXsdSchema { get; set; }
    string FastReportTemplateRelativePath { get; set; }
    string XsdSchemaRelativePath { get; set; }
    string ExportTargetRelativePath { get; set; }
}
