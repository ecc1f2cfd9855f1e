/*
 * Registers the hardware types of the executing assembly through the base provider. That assembly
 * also serves as the plugin assembly.
 */
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Providers.CoreProviders;

/// <summary>
///  Core hardware types provider.
/// </summary>
internal sealed class CoreHardwareTypeProvider : SingleAssemblyHardwareTypeProvider
{
    public const string NullObjectGuid = "{96CD3E35-B55A-41B8-9824-9867F75A1A23}";

    public CoreHardwareTypeProvider()
        : base(Assembly.GetExecutingAssembly(), Assembly.GetExecutingAssembly())
    {
    }

    /// <summary>
    /// The null-object type must be cached under this ID, or GetFromCache throws
    /// KeyNotFoundException.
    /// </summary>
    public override IHardwareTypeMetadata DefaultHardwareTypeMetadata() => this.GetFromCache(Guid.Parse(NullObjectGuid));
}
