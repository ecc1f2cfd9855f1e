using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Reflection;
using System.Xml;

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares.Types;

/// <summary>
/// Describes one hardware type class through its HardwareTypeAttribute and creates instances of
/// that class.
/// </summary>
public class HardwareTypeMetadata : IHardwareTypeMetadata
{
    private readonly IHardwareTypeAttribute hardwareTypeAttribute;
    private readonly Type hardwareType;

    public Guid ID => hardwareTypeAttribute.ID;
    [Localizable(true)]
    public string DisplayName => hardwareTypeAttribute.LocalizedDisplayName();
    [Localizable(true)]
    public string Description => hardwareTypeAttribute.LocalizedDescription();
    /// <summary>
    /// Encodes characters that are invalid in XML names, e.g. a generic name "Probe`1" becomes
    /// "Probe_x0060_1".
    /// </summary>
    public string ReferenceName => XmlConvert.EncodeName(hardwareType.Name);
    /// <summary>
    /// A deferred query: each enumeration scans the public properties again and creates new
    /// metadata objects.
    /// </summary>
    public IEnumerable<IHardwarePropertyMetadata> HardwareProperties { get; }

    /// <exception cref="ArgumentNullException"><paramref name="hardwareType"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException"><paramref name="hardwareType"/> has no <see cref="IHardwareTypeAttribute"/></exception>
    public HardwareTypeMetadata(Type hardwareType)
    {
        this.hardwareType = hardwareType ?? throw new ArgumentNullException(nameof(hardwareType));
        // Only the concrete HardwareTypeAttribute is found, not other IHardwareTypeAttribute
        // implementations.
        hardwareTypeAttribute = hardwareType.GetCustomAttribute<HardwareTypeAttribute>() ?? throw new ArgumentException(ExceptionMessages.HardwareTypeWithoutAttribute, nameof(hardwareType));

        // Extract properties:
        HardwareProperties = hardwareType.GetProperties()
            .Where(propertyInfo => propertyInfo.IsDefined(typeof(HardwarePropertyAttribute)))
            .Select(propertyInfo => new HardwarePropertyMetadata(propertyInfo));
    }

    public IHardwareTypeMetadata CreateDeepCopy() => new HardwareTypeMetadata(hardwareType);

    /// <exception cref="ArgumentNullException"><paramref name="hardware"/> is <see langword="null"/></exception>
    public IHardwareType CreateHardwareType(IHardware hardware)
    {
        if (hardware is null)
            throw new ArgumentNullException(nameof(hardware));
        // A missing public (IHardware) constructor throws MissingMethodException, and a class not
        // implementing IHardwareType throws InvalidCastException.
        return (IHardwareType)Activator.CreateInstance(hardwareType, hardware)!;
    }

    /// <exception cref="ArgumentNullException"><paramref name="hardwareType"/> is <see langword="null"/></exception>
    public bool CreatesEquivalentHardwareTypes(IHardwareType hardwareType)
    {
        if (hardwareType is null)
            throw new ArgumentNullException(nameof(hardwareType));
        // Only the exact class matches; a subclass of the described type does not.
        return hardwareType.GetType().IsEquivalentTo(this.hardwareType);
    }

    /// <summary>
    /// Compares attribute IDs only, so different classes sharing a GUID are equal.
    /// </summary>
    public bool Equals(IHardwareTypeMetadata other) => other is null ? false : ID.Equals(other.ID);

    public override bool Equals(object obj) => Equals(obj as IHardwareTypeMetadata);

    public override int GetHashCode() => ID.GetHashCode();
}
