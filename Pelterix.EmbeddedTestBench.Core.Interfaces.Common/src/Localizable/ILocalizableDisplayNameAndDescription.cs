using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

/// <summary>
///     Provides a localizable display name and description for UI purposes.
///     The implementing class or interface should provide a way to populate these properties with localized strings.
/// </summary>
public interface ILocalizableDisplayNameAndDescription
{
    /// <summary>
    /// Gets a localizable display name for UI purposes.
    /// </summary>
    [Localizable(true)]
    string DisplayName { get; }

    /// <summary>
    /// Gets a localizable description for UI purposes.
    /// </summary>
    [Localizable(true)]
    string Description { get; }
}
