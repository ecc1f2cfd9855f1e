using Pelterix.EmbeddedTestBench.Client.Controls;
using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Core;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Tests;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;
using Pelterix.EmbeddedTestBench.Core.Tools;
using Pelterix.EmbeddedTestBench.Core.UI.Helper;
using Pelterix.EmbeddedTestBench.Core.UI.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel;

/// <summary>
/// View model of the editor's main window: the opened test project with its file, the project tree
/// operations, the open tabs, the test plan output and the language.
/// </summary>
internal sealed class MainWindowViewModel : ModelBase, IDisposable
{
    private readonly UiPluginLoader uiPluginLoader;
    private readonly ITabPageContentFactory tabPageContentFactory;

    /// <summary>
    /// The file of the project; null while a new project has not been saved yet.
    /// </summary>
    private OpenedItemReference<TestProject>? projectReference;

    private TestProject project;
    private ProjectTab? selectedTab;
    private bool disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class with a new, empty
    /// project.
    /// </summary>
    public MainWindowViewModel(UiPluginLoader uiPluginLoader, ITabPageContentFactory tabPageContentFactory)
    {
        this.uiPluginLoader = uiPluginLoader ?? throw new ArgumentNullException(nameof(uiPluginLoader));
        this.tabPageContentFactory = tabPageContentFactory ?? throw new ArgumentNullException(nameof(tabPageContentFactory));
        Tabs = new ObservableCollection<ProjectTab>();
        project = new TestProject(StringLUT.MainWindow_NewProject);
        // A new model object starts dirty; an untouched new project has nothing to save.
        project.RemoveDirtyState();
    }

    /// <summary>
    /// The opened test project.
    /// </summary>
    public TestProject Project
    {
        get => project;
        private set
        {
            SetProperty(ref project, value);
            InvokePropertyChanged(nameof(Title));
        }
    }

    /// <summary>
    /// The file of the project, or null for a project that was never saved.
    /// </summary>
    public string? FilePath => projectReference?.FilePath;

    /// <summary>
    /// The window title: file name (or "new project") and program name.
    /// </summary>
    public string Title => (FilePath is null ? StringLUT.MainWindow_NewProject : Path.GetFileName(FilePath))
                           + " - " + StringLUT.MainWindow_Title;

    /// <summary>
    /// The open tabs.
    /// </summary>
    public ObservableCollection<ProjectTab> Tabs { get; }

    /// <summary>
    /// The tab in front.
    /// </summary>
    public ProjectTab? SelectedTab
    {
        get => selectedTab;
        set => SetProperty(ref selectedTab, value);
    }

    /// <summary>
    /// The languages the menu offers.
    /// </summary>
    public IList<ILanguage> Languages => SupportedLanguages.Languages;

    #region Project file

    /// <summary>
    /// Replaces the project with a new, empty one.
    /// </summary>
    public void NewProject()
    {
        ReplaceProject(new TestProject(StringLUT.MainWindow_NewProject), null);
        Project.RemoveDirtyState();
    }

    /// <summary>
    /// Opens a project file (.etbprj). A file that can't be opened or read throws
    /// <see cref="ArgumentException"/> or <see cref="InvalidDataException"/>; the current project
    /// then stays open (without a file, if its own file was opened again).
    /// </summary>
    public void OpenProject(string filePath)
    {
        filePath = Path.GetFullPath(filePath);
        if (string.Equals(FilePath, filePath, StringComparison.OrdinalIgnoreCase))
        {
            // The open project keeps its file open: let it go, else the file can't be opened again.
            ReplaceProject(Project, null);
        }

        var reference = new OpenedItemReference<TestProject>(filePath, uiPluginLoader);
        try
        {
            var loadedProject = reference.Load();
            ReplaceProject(loadedProject, reference);
        }
        catch
        {
            reference.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Saves the project into its file; false if it has no file yet (then Save As is needed).
    /// </summary>
    public bool SaveProject()
    {
        if (projectReference is null)
        {
            return false;
        }

        projectReference.Save(true, true);
        Project.RemoveDirtyState();
        return true;
    }

    /// <summary>
    /// Saves the project into a new file, which becomes the project's file.
    /// </summary>
    public void SaveProjectAs(string filePath)
    {
        filePath = Path.GetFullPath(filePath);
        if (projectReference is null)
        {
            projectReference = new OpenedItemReference<TestProject>(Project, filePath, ProjectFileSaveOptions.None, uiPluginLoader);
        }
        else
        {
            projectReference.SetNewFilePath(filePath);
        }

        SaveProject();
        InvokePropertyChanged(nameof(FilePath));
        InvokePropertyChanged(nameof(Title));
    }

    /// <summary>
    /// Writes a test plan file (.etbtpl) made from the enabled elements of the project; the test
    /// runner and the command line program execute it.
    /// </summary>
    public void CreateTestPlan(string filePath)
    {
        var testPlan = TestPlan.CreateFromTestProject(Project);
        using var reference = new OpenedItemReference<TestPlan>(testPlan, Path.GetFullPath(filePath), ProjectFileSaveOptions.None, uiPluginLoader);
        reference.Save(true, false);
    }

    /// <summary>
    /// A file name for exports and test plans: the project file's name or the project's name.
    /// </summary>
    public string GetDefaultFileName()
        => FilePath is null ? Project.DisplayName : Path.GetFileNameWithoutExtension(FilePath);

    private void ReplaceProject(TestProject newProject, OpenedItemReference<TestProject>? newReference)
    {
        CloseAllTabs();
        projectReference?.Dispose();
        projectReference = newReference;
        Project = newProject;
        InvokePropertyChanged(nameof(FilePath));
    }

    #endregion

    #region Project tree

    /// <summary>
    /// Adds a new test specification at the end of the project.
    /// </summary>
    public ITestSpecification AddTestSpecification()
    {
        Project.AddEmptyTestSpecification(StringLUT.MainWindow_NewTestSpecification);
        return Project.TestSpecifications[Project.TestSpecifications.Count - 1];
    }

    /// <summary>
    /// Adds a new test case to the test specification of the selected element; null if no
    /// test specification, test case or test step is selected.
    /// </summary>
    public ITestCase? AddTestCase(object? selectedItem)
    {
        var testSpecification = selectedItem switch
        {
            ITestSpecification specification => specification,
            ITestCase testCase => testCase.TestSpecification,
            ITestStep testStep => testStep.TestCase.TestSpecification,
            _ => null
        };
        return testSpecification?.AddNewTestCase(StringLUT.MainWindow_NewTestCase);
    }

    /// <summary>
    /// Adds a new test step to the test case of the selected element; null if no test case or
    /// test step is selected.
    /// </summary>
    public ITestStep? AddTestStep(object? selectedItem)
    {
        var testCase = selectedItem switch
        {
            ITestCase selectedCase => selectedCase,
            ITestStep testStep => testStep.TestCase,
            _ => null
        };
        return testCase?.AddNewTestStep(StringLUT.MainWindow_NewTestStep);
    }

    /// <summary>
    /// Adds a new hardware at the end of the project.
    /// </summary>
    public IHardware AddHardware()
    {
        Project.AddEmptyHardware(StringLUT.MainWindow_NewHardware);
        return Project.Hardwares[Project.Hardwares.Count - 1];
    }

    /// <summary>
    /// Removes the element from its parent and closes the tabs of it and of its children.
    /// </summary>
    public bool Remove(object? selectedItem)
    {
        var removed = selectedItem switch
        {
            ITestSpecification specification => Project.Remove(specification),
            ITestCase testCase => testCase.TestSpecification.RemoveTestCase(testCase),
            ITestStep testStep => testStep.TestCase.RemoveTestStep(testStep),
            IHardware hardware => Project.Remove(hardware),
            _ => false
        };

        if (removed)
        {
            foreach (var tab in Tabs.Where(tab => IsSameOrChild(tab.Item, selectedItem!)).ToList())
            {
                CloseTab(tab);
            }
        }

        return removed;
    }

    /// <summary>
    /// Moves a test specification, test case or test step by <paramref name="offset"/> places
    /// within its parent; nothing happens at the ends.
    /// </summary>
    public void Move(object? selectedItem, int offset)
    {
        switch (selectedItem)
        {
            case ITestSpecification specification:
            {
                var index = Project.TestSpecifications.IndexOf(specification);
                if (IsInRange(index + offset, Project.TestSpecifications.Count))
                {
                    Project.MoveTestSpecification(index, index + offset);
                }

                break;
            }
            case ITestCase testCase:
            {
                var testCases = testCase.TestSpecification.TestCases;
                var index = testCases.IndexOf(testCase);
                if (IsInRange(index + offset, testCases.Count))
                {
                    testCase.TestSpecification.MoveTestCase(index, index + offset);
                }

                break;
            }
            case ITestStep testStep:
            {
                var testSteps = testStep.TestCase.TestSteps;
                var index = testSteps.IndexOf(testStep);
                if (IsInRange(index + offset, testSteps.Count))
                {
                    testStep.TestCase.MoveTestStep(index, index + offset);
                }

                break;
            }
        }
    }

    private static bool IsInRange(int index, int count) => index >= 0 && index < count;

    private static bool IsSameOrChild(object item, object removedItem) => item == removedItem || item switch
    {
        ITestCase testCase => testCase.TestSpecification == removedItem,
        ITestStep testStep => testStep.TestCase == removedItem || testStep.TestCase.TestSpecification == removedItem,
        _ => false
    };

    #endregion

    #region Tabs

    /// <summary>
    /// Brings the tab of the element to the front, making it first if it isn't open.
    /// </summary>
    public void OpenTab(object item)
    {
        var tab = Tabs.FirstOrDefault(x => x.Item == item);
        if (tab is null)
        {
            tab = new ProjectTab(item, tabPageContentFactory.CreateProjectElementControl(item));
            Tabs.Add(tab);
        }

        SelectedTab = tab;
    }

    /// <summary>
    /// Closes a tab and releases its page.
    /// </summary>
    public void CloseTab(ProjectTab tab)
    {
        Tabs.Remove(tab);
        (tab.Content as IDisposable)?.Dispose();
    }

    private void CloseAllTabs()
    {
        foreach (var tab in Tabs.ToList())
        {
            CloseTab(tab);
        }
    }

    #endregion

    /// <summary>
    /// Switches the editor, its texts and the plugins to another language.
    /// </summary>
    public void ChangeLanguage(CultureInfo culture)
    {
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        AddLanguageResources(culture);
        uiPluginLoader.ChangeLanguage(culture);
        InvokePropertyChanged(nameof(Title));
    }

    /// <summary>
    /// Puts the editor's texts in <paramref name="culture"/> into the application resources, where
    /// the XAML finds them by key (the last dictionary added wins).
    /// </summary>
    public static void AddLanguageResources(CultureInfo culture)
        => Application.Current.Resources.MergedDictionaries.Add(new ResourceManagerDictionary(StringLUT.ResourceManager, culture));

    /// <inheritdoc />
    public void Dispose()
    {
        if (!disposed)
        {
            CloseAllTabs();
            projectReference?.Dispose();
            disposed = true;
        }
    }
}
