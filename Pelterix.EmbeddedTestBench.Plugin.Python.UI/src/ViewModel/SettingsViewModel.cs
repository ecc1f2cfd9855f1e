using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.ViewModel;

internal sealed class SettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Gets or sets a value indicating whether to open the extra terminal during the analysis.
    /// </summary>
    public bool OpenExtraTerminal
    {
        get => showExtraTerminal;
        set
        {
            if (showExtraTerminal != value)
            {
                showExtraTerminal = value;
                InvokePropertyChanged(nameof(OpenExtraTerminal));
            }
        }
    }

    /// <summary>
    /// Gets or sets the index of the selected python installation in the combo box
    /// </summary>
    public int SelectedPythonInstallationIndex
    {
        get => selectedPythonInstallationIndex;
        set
        {
            // Out-of-range and unchanged values are ignored, which keeps the index usable by Save.
            if (value != selectedPythonInstallationIndex && value < currentPythonInstallations.Count && value >= 0)
            {
                selectedPythonInstallationIndex = value;
                InvokePropertyChanged(nameof(SelectedPythonInstallationIndex));
            }
        }
    }

    /// <summary>
    /// Gets the existing python installations.
    /// </summary>
    public IReadOnlyCollection<string> ExistingPythonInstallations => currentPythonInstallations.Select(information => information.DisplayName).ToList().AsReadOnly();

    public event PropertyChangedEventHandler? PropertyChanged;

    public SettingsViewModel()
    {
        PythonInformationRetriever retriever = new();
        // Installations are read once, so the list stays fixed for this instance's lifetime.
        currentPythonInstallations = retriever.GetPythonEnvironments();
    }

    /// <summary>
    /// Updates the view model to fit the given settings.
    /// </summary>
    public void LoadFrom(IPythonPluginSettings pythonPluginSettings)
    {
        if (pythonPluginSettings is null)
        {
            throw new ArgumentNullException(nameof(pythonPluginSettings));
        }

        showExtraTerminal = pythonPluginSettings.ShowTerminal;
        // The fields are set directly, bypassing the setters' change and range checks, so both
        // events are raised explicitly below and bindings refresh even when the values are
        // unchanged.
        selectedPythonInstallationIndex = GetStartingPythonSelectionComboBoxIndex(pythonPluginSettings);

        InvokePropertyChanged(nameof(OpenExtraTerminal));
        InvokePropertyChanged(nameof(SelectedPythonInstallationIndex));
    }

    public void Save(UiSettings pythonPluginSettings)
    {
        _ = pythonPluginSettings ?? throw new ArgumentNullException(nameof(pythonPluginSettings));
        pythonPluginSettings.ShowTerminal = showExtraTerminal;
        // The SysVersion stored here is what GetStartingPythonSelectionComboBoxIndex matches on
        // the next load.
        if (selectedPythonInstallationIndex >= 0 && selectedPythonInstallationIndex < currentPythonInstallations.Count)
        {
            pythonPluginSettings.PythonVersion = currentPythonInstallations[selectedPythonInstallationIndex].SysVersion;
        }
    }

    private int GetStartingPythonSelectionComboBoxIndex(IPythonPluginSettings pythonPluginSettings)
    {
        Version selectedPythonVersion = pythonPluginSettings.PythonVersion;
        // If no installation matches the stored version, the last one found is preselected; with 3
        // installations this is index 2.
        int lastInstallationIndex = currentPythonInstallations.Count - 1;

        // The version must match exactly. When several installations share it, the first is
        // chosen.
        IPythonInformation? startingPythonInformation = currentPythonInstallations.FirstOrDefault(information => information.SysVersion == selectedPythonVersion);
        if (startingPythonInformation is null)
        {
            return lastInstallationIndex;
        }

        return currentPythonInstallations.ToList().IndexOf(startingPythonInformation);
    }

    private void InvokePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private bool showExtraTerminal = false;
    private int selectedPythonInstallationIndex = 0;
    private readonly IReadOnlyList<IPythonInformation> currentPythonInstallations;
}
