using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;

/// <summary>
/// Marks a class as a hardware type; the reference name is the GUID that identifies the type in
/// saved files.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class HardwareTypeAttribute : ResourceLocalizedAttribute, IHardwareTypeAttribute
{
    /// <inheritdoc />
    public Guid ID { get; }

    public HardwareTypeAttribute(string referenceName)
    {
        ID = Guid.Parse(referenceName);
    }
}
