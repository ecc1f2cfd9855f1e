using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares;

/// <summary>
/// This GUID becomes HardwareTypeMetadata.ID, which metadata equality and hashing use, so it must
/// stay unique and unchanged.
/// </summary>
[HardwareType("{96CD3E35-B55A-41B8-9824-9867F75A1A23}", DisplayNameResourceType = typeof(StringLUT),
    DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Null_DisplayName), DescriptionResourceKey = nameof(StringLUT.HWTYPE_Null_Description))]
[DataContract(IsReference = true)]
public sealed class NullHardwareType : HardwareTypeBase
{ 
    /// <summary>
    /// HardwareTypeMetadata.CreateHardwareType needs a public constructor taking only the
    /// IHardware.
    /// </summary>
    public NullHardwareType(IHardware hardwareContainer) : base(hardwareContainer)
    { }
    
    public override void Initialize() { }

    public override void Shutdown() { }

    /// <summary>
    /// The copy holds nothing but the parent.
    /// </summary>
    public override IHardwareType CreateDeepCopy(IHardware parent) => parent is null
        ? throw new ArgumentNullException(nameof(parent)) : new NullHardwareType(parent);
}
