using Pelterix.EmbeddedTestBench.Core.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System.ComponentModel;
using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Model.Hardwares;
/// <summary>
/// Wraps one property and reads its editor, deferral and localized texts from the property's
/// hardware property attribute on every access.
/// </summary>
public sealed class HardwarePropertyMetadata : IHardwarePropertyMetadata
{
    private readonly IHardwarePropertyAttribute hardwarePropertyAttribute;
    private readonly PropertyInfo propertyInfo;

    public Guid EditorGuid => hardwarePropertyAttribute.EditorGuid;
    public string Name => propertyInfo.Name;
    public bool HasDeferredValue => hardwarePropertyAttribute.HasDeferredValue;
    [Localizable(true)]
    public string DisplayName => hardwarePropertyAttribute.LocalizedDisplayName();
    [Localizable(true)]
    public string Description => hardwarePropertyAttribute.LocalizedDescription();

    /// <exception cref="ArgumentNullException"><paramref name="propertyInfo"/> is <see langword="null"/></exception>
    /// <exception cref="ArgumentException"><paramref name="propertyInfo"/> has no <see cref="IHardwarePropertyAttribute"/></exception>
    public HardwarePropertyMetadata(PropertyInfo propertyInfo)
    {
        this.propertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
        // Only the concrete HardwarePropertyAttribute is found, so a property marked only with
        // some other IHardwarePropertyAttribute is rejected.
        hardwarePropertyAttribute = propertyInfo.GetCustomAttribute<HardwarePropertyAttribute>() ?? throw new ArgumentException(ExceptionMessages.HardwarePropertyWithoutAttribute, nameof(propertyInfo));
    }

    /// <summary>
    /// The copy repeats the attribute lookup on the same PropertyInfo.
    /// </summary>
    public IHardwarePropertyMetadata CreateDeepCopy() => new HardwarePropertyMetadata(propertyInfo);
}
