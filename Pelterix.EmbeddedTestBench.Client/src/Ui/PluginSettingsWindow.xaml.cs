using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pelterix.EmbeddedTestBench.Client.Ui
{
    /// <summary>
    /// Interaction logic for PluginSettingsWindow.xaml: one tab per UI plugin that has a settings
    /// control, filled from and saved to the plugin's settings.
    /// </summary>
    internal sealed partial class PluginSettingsWindow : Window
    {
        private readonly List<(IControlSettings Control, IPluginSettings Settings)> settingsTabs = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginSettingsWindow"/> class.
        /// </summary>
        public PluginSettingsWindow(UiPluginLoader uiPluginLoader)
        {
            ArgumentNullException.ThrowIfNull(uiPluginLoader);
            InitializeComponent();

            var pluginSettings = uiPluginLoader.GetPluginSettings();
            foreach (var uiPlugin in uiPluginLoader.LoadedUiPlugins)
            {
                var control = uiPlugin.GetSpecificSettingsControl();
                // The control picks its own settings object among those the loader collected.
                var settings = control is null ? null : pluginSettings.FirstOrDefault(control.SupportsPluginSettings);
                if (settings is null)
                {
                    continue;
                }

                control!.LoadFrom(settings);
                settingsTabs.Add((control, settings));
                tabSettings.Items.Add(new TabItem { Header = uiPlugin.DisplayName, Content = control });
            }

            if (settingsTabs.Count == 0)
            {
                txtNoSettings.Visibility = Visibility.Visible;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            foreach (var (control, settings) in settingsTabs)
            {
                control.SaveSettings(settings);
                settings.Save();
            }

            Close();
        }

        private void Window_Closed(object? sender, EventArgs e)
        {
            foreach (var (control, _) in settingsTabs)
            {
                control.Close();
            }
        }
    }
}
