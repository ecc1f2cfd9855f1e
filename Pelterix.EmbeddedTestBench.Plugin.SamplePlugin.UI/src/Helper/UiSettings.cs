/*
 * Holds three per-user plugin settings as an ApplicationSettingsBase, so each property reads and
 * writes a named entry and falls back to its attribute default when nothing is stored.
 */
using System;
using System.Configuration;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Helper;

/// <summary>
/// A helper class for the user interface plugin sample control to persist settings.
/// </summary>
internal sealed class UiSettings : ApplicationSettingsBase, ISamplePluginPluginSettings
{
    [UserScopedSetting]
    [DefaultSettingValue("0")]
    public Int32 SamplePluginSettingNumber
    {
        // The indexer key must equal the property name, because ApplicationSettingsBase builds its
        // setting list from the properties.
        get { return (Int32)this["SamplePluginSettingNumber"]; }
        // This only changes the value in memory; it is persisted when Save is called.
        set { this["SamplePluginSettingNumber"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("true")]
    public Boolean SamplePluginSettingBool
    {
        get { return (Boolean)this["SamplePluginSettingBool"]; }
        set { this["SamplePluginSettingBool"] = value; }
    }

    [UserScopedSetting]
    [DefaultSettingValue("this is a string")]
    public String SamplePluginSettingString
    {
        get { return (String)this["SamplePluginSettingString"]; }
        set { this["SamplePluginSettingString"] = value; }
    }
}
