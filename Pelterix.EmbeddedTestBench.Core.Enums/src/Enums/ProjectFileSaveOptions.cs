using System;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums
{
    /// <summary>
    /// Implicit values 0, 1 and 2, so Encrypted | Compressed gives 3.
    /// </summary>
    [Flags]
    public enum ProjectFileSaveOptions
    {
        None,
        Encrypted,
        Compressed
    }
}
