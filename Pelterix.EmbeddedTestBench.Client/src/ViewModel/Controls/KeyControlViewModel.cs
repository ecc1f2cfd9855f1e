using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Dialog;
using Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Filter;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using System;
using System.Collections.ObjectModel;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls;

/// <summary>
/// View model of the key window: the key list with its filters, the key type editor and the key
/// categories of one project.
/// </summary>
public sealed class KeyControlViewModel : ModelBase
{
    /// <summary>
    /// The current test project.
    /// </summary>
    private readonly ITestProject testProject;

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyControlViewModel"/> class.
    /// </summary>
    /// <param name="project">The project whose keys are edited.</param>
    public KeyControlViewModel(ITestProject project)
    {
        testProject = project ?? throw new ArgumentNullException(nameof(project));
        KeyListVM = new KeyListControlViewModel(project);
        KeyTypeEditorVM = new KeyTypeEditorControlViewModel(project);

        var viewSource = KeyListVM.KeyDataGridCollectionViewSource;
        KeyTypeFilterVM = new KeyTypeFilterViewModel(project.KeyTypes, viewSource);
        KeyCategoryFilterVM = new KeyCategoryFilterViewModel(project.KeyCategories, viewSource);
        // The filter functions return true for keys to hide.
        IdentifierFilterVM = new KeyStringPropertyFilterViewModel(viewSource,
            (key, text) => !(key.Identifier ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase));
        NameFilterVM = new KeyStringPropertyFilterViewModel(viewSource,
            (key, text) => !(key.Name ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The key list.
    /// </summary>
    public KeyListControlViewModel KeyListVM { get; }

    /// <summary>
    /// The key type editor.
    /// </summary>
    public KeyTypeEditorControlViewModel KeyTypeEditorVM { get; }

    /// <summary>
    /// The key types of the project.
    /// </summary>
    public ObservableCollection<IKeyType> KeyTypes => testProject.KeyTypes;

    /// <summary>
    /// The key categories of the project.
    /// </summary>
    public ObservableCollection<IKeyCategory> KeyCategories => testProject.KeyCategories;

    /// <summary>
    /// Filters the keys by type.
    /// </summary>
    public KeyTypeFilterViewModel KeyTypeFilterVM { get; }

    /// <summary>
    /// Filters the keys by category.
    /// </summary>
    public KeyCategoryFilterViewModel KeyCategoryFilterVM { get; }

    /// <summary>
    /// Filters the keys by identifier text.
    /// </summary>
    public KeyStringPropertyFilterViewModel IdentifierFilterVM { get; }

    /// <summary>
    /// Filters the keys by name text.
    /// </summary>
    public KeyStringPropertyFilterViewModel NameFilterVM { get; }

    /// <summary>
    /// Applies the typed filter texts.
    /// </summary>
    internal void ApplyFilters()
    {
        IdentifierFilterVM.SetFilter();
        NameFilterVM.SetFilter();
        KeyTypeFilterVM.ChangeFilter();
        KeyCategoryFilterVM.ChangeFilter();
    }

    /// <summary>
    /// Resets every filter so all keys are shown.
    /// </summary>
    internal void ClearFilters()
    {
        KeyTypeFilterVM.ClearFilter();
        KeyCategoryFilterVM.ClearFilter();
        IdentifierFilterVM.ClearFilter();
        NameFilterVM.ClearFilter();
    }

    /// <summary>
    /// Adds a new key category.
    /// </summary>
    internal void AddKeyCategory()
    {
        KeyCategories.Add(new KeyCategory());
        testProject.SetDirty();
    }

    /// <summary>
    /// Removes a key category; keys that used it lose it.
    /// </summary>
    internal void DeleteKeyCategory(IKeyCategory category)
    {
        foreach (var key in testProject.Keys)
        {
            if (key.Category == category)
            {
                key.Category = null;
            }
        }

        KeyCategories.Remove(category);
        testProject.SetDirty();
    }

    /// <summary>
    /// Creates the view model of the CSV import dialog.
    /// </summary>
    internal KeyImportDialogViewModel CreateImportViewModel() => new(testProject);

    /// <summary>
    /// Creates the view model of the CSV export dialog for the keys shown in the list.
    /// </summary>
    internal KeyExportDialogViewModel CreateExportViewModel()
        => new(new System.Collections.Generic.List<IKey>(KeyListVM.KeyDataGridCollectionViewSource.View.Cast<IKey>()));
}
