namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

/// <summary>
///     Provides methods for retrieving localized display names and descriptions from resource files via the resource
///     manager.
/// </summary>
public interface ILocalizableViaResourceManager
{
    /// <summary>
    /// Retrieves the localized display name from the corresponding resource file.
    /// </summary>
    /// <returns>The localized display name.</returns>
    string LocalizedDisplayName();

    /// <summary>
    /// Retrieves the localized description from the corresponding resource file.
    /// </summary>
    /// <returns>The localized description.</returns>
    string LocalizedDescription();
}
