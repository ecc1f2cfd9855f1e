using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.Resources;
using System.Runtime.Serialization;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.Model.HardwareTypes;

/// <summary>
/// Defines a hardware type for the Keysight multiplexer 34970A.
/// </summary>
[HardwareType("{AA8EB109-F859-4957-859B-7A8229D1CC9B}", DisplayNameResourceType = typeof(StringLUT), DisplayNameResourceKey = nameof(StringLUT.HWTYPE_Mux34970_DisplayName), DescriptionResourceKey = nameof(StringLUT.HWTYPE_Mux34970_Description))]
[DataContract(IsReference = true)]
public sealed class Mux34970AHardwareType : MuxHardwareTypeBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Mux34970AHardwareType"/> class.
    /// </summary>
    /// <param name="hardwareContainer">The hardware container the hardware type instance is used in.</param>
    public Mux34970AHardwareType(IHardware hardwareContainer)
        : base(hardwareContainer)
    {
    }

    /// <summary>
    /// Used only by CreateDeepCopy to carry over the copied module configuration and port name.
    /// </summary>
    private Mux34970AHardwareType(IHardware hardwareContainer, Mux34970AModuleConfig moduleConfiguration, string comPortName)
        : base(hardwareContainer, moduleConfiguration, comPortName)
    {
    }

    /// <inheritdoc/>
    protected override void RemoveDirtyStateFromChildElements()
    {
        // Only the module configuration is cleared here; it is the one child whose dirty state
        // feeds IsDirty.
        ModuleConfiguration.RemoveDirtyState();
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="parent"/> is null.</exception>
    public override IHardwareType CreateDeepCopy(IHardware parent)
    {
        // The module configuration is deep-copied, so edits to the copy do not reach this
        // instance; the open port is not carried over.
        return new Mux34970AHardwareType(parent, ModuleConfiguration.CreateDeepCopy(), ComPortName);
    }

    /// <inheritdoc/>
    /// <exception cref="ArgumentNullException"><paramref name="exporter"/> is null.</exception>
    public override void WriteToXml(IExportElementDecider decider, ICollection<KeyValuePair<string, string>> parameters, IExporter exporter, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(exporter);

        // The base writes the port name and modules first; the module type entry comes after them.
        base.WriteToXml(decider, parameters, exporter, cancellationToken);

        exporter.CreateHardwareKeyValueCaptionEntries("Type", StringLUT.ModuleType, StringLUT.HWTYPE_Mux34970_DisplayName, cancellationToken);
    }
}
