using System;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Hardwares;


/// <summary>
/// Contract for attributes tagging hardware settings. Like the test step property contract, it
/// carries a deferred-value flag and an editor Guid, but no consumed or provided direction.
/// </summary>
public interface IHardwarePropertyAttribute : IUniqueIdentifier, ILocalizableViaResourceManager
{
    #region Properties

    /// <summary>
    /// Specifies whether the property attribute designates a property with
    /// a deferred initial value.
    /// </summary>
    public bool HasDeferredValue { get; }

    /// <summary>
    /// Return Guid of Editor to be used for properties with a custom editor, tagget with this attribute.
    /// If this returns Guid.Empty the default editor will be loaded.
    /// </summary>
    public Guid EditorGuid { get; }

    #endregion
}
