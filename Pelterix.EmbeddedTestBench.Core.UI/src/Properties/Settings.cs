using System.Configuration;

namespace Pelterix.EmbeddedTestBench.Core.UI.Properties;

/// <summary>
/// The user settings of the WPF programs, kept between runs.
/// </summary>
internal sealed class Settings : ApplicationSettingsBase
{
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    /// <summary>
    /// The IETF tag of the language the user chose last.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("de-DE")]
    public string SelectedLanguage
    {
        get => (string)this[nameof(SelectedLanguage)];
        set => this[nameof(SelectedLanguage)] = value;
    }
}
