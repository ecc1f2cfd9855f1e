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
        All
    }
}
