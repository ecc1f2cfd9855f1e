/*
 * Persists the Python plugin's per-user settings through ApplicationSettingsBase. Each property
 * reads and writes the base indexer under its own property name. ShowTerminal defaults to false.
 */
using System;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper
{
    internal sealed class UiSettings : System.Configuration.ApplicationSettingsBase, IPythonPluginSettings
    {
        [System.Configuration.UserScopedSetting]
        public Version PythonVersion
        {
            // The literal key must match the property name, just as nameof does for ShowTerminal.
            get => (Version)this["PythonVersion"];
            set => this["PythonVersion"] = value;
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("False")]
        public bool ShowTerminal
        {
            get => (bool)this[nameof(ShowTerminal)];
            set => this[nameof(ShowTerminal)] = value;
        }
    }
}
