using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;


/// <summary>
/// Contract for attributes marking hardware types: a GUID and a localizable name and description.
/// </summary>
public interface IHardwareTypeAttribute : IUniqueIdentifier, ILocalizableViaResourceManager
{
}
