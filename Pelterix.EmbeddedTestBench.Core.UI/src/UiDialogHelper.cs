using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Win32;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Data;

namespace Pelterix.EmbeddedTestBench.Core.UI;

/// <summary>
/// Shows the open and save file dialogs of the programs.
/// </summary>
internal static class UiDialogHelper
{
    /// <summary>
    /// Lets the user choose an existing file; <see langword="false" /> when the dialog was cancelled.
    /// </summary>
    public static bool DisplayGenericOpenFileDialog(Window owner, string title, string defaultExtension, string filter,
        BasePath initialDirectory, [NotNullWhen(true)] out string? selectedFilePath)
        => Show(new OpenFileDialog { CheckFileExists = true }, owner, title, defaultExtension, filter, initialDirectory,
            out selectedFilePath);

    /// <summary>
    /// Lets the user choose the file to write; <see langword="false" /> when the dialog was cancelled.
    /// </summary>
    public static bool DisplayGenericSaveFileDialog(Window owner, string title, string defaultExtension, string filter,
        BasePath initialDirectory, [NotNullWhen(true)] out string? selectedFilePath)
        => Show(new SaveFileDialog { OverwritePrompt = true }, owner, title, defaultExtension, filter, initialDirectory,
            out selectedFilePath);

    private static bool Show(FileDialog dialog, Window owner, string title, string defaultExtension, string filter,
        BasePath initialDirectory, [NotNullWhen(true)] out string? selectedFilePath)
    {
        dialog.Title = title;
        dialog.DefaultExt = defaultExtension;
        dialog.Filter = filter;

        if (Directory.Exists(initialDirectory.FullPath))
        {
            dialog.InitialDirectory = initialDirectory.FullPath;
        }

        if (dialog.ShowDialog(owner) == true)
        {
            selectedFilePath = dialog.FileName;
            return true;
        }

        selectedFilePath = null;
        return false;
    }
}
