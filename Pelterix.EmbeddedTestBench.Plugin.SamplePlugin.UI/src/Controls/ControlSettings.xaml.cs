using System;
using System.Threading;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Helper;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Resources;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.ViewModel;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Controls;

/// <inheritdoc cref="IControlSettings" />
public partial class ControlSettings : UserControl, IControlSettings
{
    /// <summary>
    /// This is a view model for the <see cref="ControlSettings" /> control and can be accessed from the XAML.
    /// </summary>
    private readonly SettingsViewModel settingsWindowViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ControlSettings" /> class.
    /// </summary>
    public ControlSettings()
    {
        // The view model is created before InitializeComponent so it exists before DataContext is
        // set to it further down.
        settingsWindowViewModel = new();

        InitializeComponent();
        // The tab caption comes from the localized string table, so changing the text there
        // renames the settings tab.
        Name = StringLUT.SettingsWindow_TabItemText;

        DataContext = settingsWindowViewModel;
    }

    /// <inheritdoc />
    public void Close()
    {
        // Nothing to close, but is required to conform to the interface contract.
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="pluginSettings" /> must not be null.
    /// </exception>
    public Boolean SupportsPluginSettings(IPluginSettings pluginSettings)
    {
        if (pluginSettings == null)
        {
            throw new ArgumentNullException(nameof(pluginSettings));
        }

        // A false result tells the host that this control cannot load or save that settings
        // object.
        return pluginSettings is UiSettings;
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="pluginSettings" /> must not be null.
    /// </exception>
    /// <exception cref="ArgumentException">
    ///     <paramref name="pluginSettings" /> must be of type
    ///     <see cref="ISamplePluginPluginSettings" />.
    /// </exception>
    public void LoadFrom(IPluginSettings pluginSettings)
    {
        if (pluginSettings == null)
        {
            throw new ArgumentNullException(nameof(pluginSettings));
        }

        // This accepts any ISamplePluginPluginSettings, while SupportsPluginSettings and
        // SaveSettings accept only UiSettings, so loading works with more types than saving does.
        if (pluginSettings is ISamplePluginPluginSettings settings)
        {
            settingsWindowViewModel.LoadFrom(settings);
            return;
        }

        // The message names the full type that was passed, so a caller can see which settings
        // object reached the wrong control.
        throw new ArgumentException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                StringLUT.Exception_WrongSettingsTypeInControlFormat,
                pluginSettings.GetType()
                    .FullName),
            nameof(pluginSettings));
    }

    /// <inheritdoc />
    /// <exception cref="ArgumentNullException">
    ///     <paramref name="pluginSettings" /> must not be null.
    /// </exception>
    /// <exception cref="ArgumentException">
    ///     <paramref name="pluginSettings" /> must be of type <see cref="UiSettings" />.
    /// </exception>
    public void SaveSettings(IPluginSettings pluginSettings)
    {
        if (pluginSettings == null)
        {
            throw new ArgumentNullException(nameof(pluginSettings));
        }

        // Saving needs the concrete UiSettings rather than the interface, so any other
        // ISamplePluginPluginSettings gets an ArgumentException here even though LoadFrom accepted
        // it.
        if (pluginSettings is UiSettings settings)
        {
            settingsWindowViewModel.Save(settings);
            return;
        }

        throw new ArgumentException(
            string.Format(Thread.CurrentThread.CurrentCulture,
                StringLUT.Exception_WrongSettingsTypeInControlFormat,
                pluginSettings.GetType()
                    .FullName),
            nameof(pluginSettings));
    }
}
