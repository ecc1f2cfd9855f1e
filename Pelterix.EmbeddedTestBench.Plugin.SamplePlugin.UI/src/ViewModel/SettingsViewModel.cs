using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Helper;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.ViewModel
{
    internal sealed class SettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public SettingsViewModel()
        {
        }

        public bool SettingBool
        {
            get => settingBool;
            set
            {
                // The event is raised only on a real change, so a binding writing back the same
                // value raises nothing.
                if (value != settingBool)
                {
                    settingBool = value;

                    InvokePropertyChanged(nameof(SettingBool));
                }
            }
        }

        public string? SettingString
        {
            get => settingString;
            set
            {
                // String != compares contents, so assigning an equal string raises nothing. Null
                // and an empty string count as different values.
                if (value != settingString)
                {
                    settingString = value;

                    InvokePropertyChanged(nameof(SettingString));
                }
            }
        }

        public int SettingNumber
        {
            get => settingNumber;
            set
            {
                if (value != settingNumber)
                {
                    settingNumber = value;

                    InvokePropertyChanged(nameof(SettingNumber));
                }
            }
        }

        public void LoadFrom(ISamplePluginPluginSettings samplePluginSettings)
        {
            ArgumentNullException.ThrowIfNull(samplePluginSettings);

            // Fields are set directly rather than through the properties, which skips each
            // setter's change check. All three notifications below are then raised even when a
            // value is unchanged, so bound views refresh after every load.
            settingBool = samplePluginSettings.SamplePluginSettingBool;
            settingString = samplePluginSettings.SamplePluginSettingString;
            settingNumber = samplePluginSettings.SamplePluginSettingNumber;

            InvokePropertyChanged(nameof(SettingBool));
            InvokePropertyChanged(nameof(SettingString));
            InvokePropertyChanged(nameof(SettingNumber));
        }

        public void Save(UiSettings samplePluginSettings)
        {
            // A null argument throws here, before any value is copied.
            ArgumentNullException.ThrowIfNull(samplePluginSettings);

            samplePluginSettings.SamplePluginSettingBool = SettingBool;
            samplePluginSettings.SamplePluginSettingString = SettingString;
            samplePluginSettings.SamplePluginSettingNumber = SettingNumber;
        }

        private void InvokePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool settingBool;
        private string? settingString;
        private int settingNumber;
    }
}
