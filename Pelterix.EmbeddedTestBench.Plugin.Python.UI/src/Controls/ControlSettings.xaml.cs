/*
 * Binds a SettingsViewModel to this settings tab and moves values between plugin settings objects
 * and that view model. The constructor creates the view model, builds the XAML, sets the tab name
 * and then makes the view model the DataContext. Every public method rejects a null settings
 * object with ArgumentNullException. SupportsPluginSettings and SaveSettings accept only the
 * concrete UiSettings, while LoadFrom accepts any IPythonPluginSettings. A settings object of any
 * other type is rejected with ArgumentException.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.ViewModel;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls
{
    public partial class ControlSettings : IControlSettings
    {
        private readonly SettingsViewModel settingsWindowViewModel;

        public ControlSettings()
        {
            this.settingsWindowViewModel = new SettingsViewModel();
            this.InitializeComponent();
            // The name comes from a localized resource string.
            this.Name = StringLUT.SettingsWindow_TabItemText;
            this.DataContext = this.settingsWindowViewModel;
        }

        /// <summary>
        /// Close is empty, so closing the tab leaves the view model and its edited values as they
        /// are.
        /// </summary>
        public void Close()
        {
        }

        public bool SupportsPluginSettings(IPluginSettings pluginSettings)
        {
            if (pluginSettings is null)
            {
                throw new ArgumentNullException(nameof(pluginSettings));
            }

            return pluginSettings is UiSettings;
        }

        public void LoadFrom(IPluginSettings pluginSettings)
        {
            if (pluginSettings is null)
            {
                throw new ArgumentNullException(nameof(pluginSettings));
            }

            // This check is wider than SupportsPluginSettings: any IPythonPluginSettings can be
            // loaded, not only UiSettings.
            if (pluginSettings is IPythonPluginSettings settings)
            {
                this.settingsWindowViewModel.LoadFrom(settings);
                return;
            }
            // The message includes the full type name of the rejected settings object.
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringLUT.Exception_WrongSettingsTypeInControlFormat, pluginSettings.GetType().FullName), nameof(pluginSettings));
        }

        public void SaveSettings(IPluginSettings pluginSettings)
        {
            if (pluginSettings is null)
            {
                throw new ArgumentNullException(nameof(pluginSettings));
            }

            // Saving requires the concrete UiSettings, because the view model writes into that
            // type.
            if (pluginSettings is UiSettings settings)
            {
                this.settingsWindowViewModel.Save(settings);
                return;
            }
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, StringLUT.Exception_WrongSettingsTypeInControlFormat, pluginSettings.GetType().FullName), nameof(pluginSettings));
        }
    }
}
