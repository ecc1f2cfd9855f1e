using System;

namespace Pelterix.EmbeddedTestBench.Core.Enums
{
    /// <summary>
    /// Implicit values 0, 1, 2 and 3, so All equals TestPlan | Pdf.
    /// </summary>
    [Flags]
    public enum ExportOptions
    {
        None,
        TestPlan,
        Pdf,
        All,
        // Flags the command line combines (default Html | Pdf); explicit bits so they combine.
        Html = 4,
        FastReport = 8,
        FastReportAndSave = 16,
        SaveInputFileToOutputFolder = 32
    }
}
