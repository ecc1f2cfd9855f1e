using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls;

/// <summary>
/// Edits the project's key types through a scratch object held in CurrentKeyType; saving either
/// adds it or copies its values onto the existing entry with the same identifier.
/// </summary>
public sealed class KeyTypeEditorControlViewModel : ModelBase
{
    #region Fields

    /// <summary>
    /// The current test project.
    /// </summary>
    private readonly ITestProject testProject;

    /// <summary>
    /// The currently selected key type.
    /// </summary>
    private IKeyType? currentKeyType;
    #endregion Fields

    #region Properties

    /// <summary>
    /// The key types in the currently opened test project.
    /// </summary>
    public ObservableCollection<IKeyType> KeyTypes => testProject.KeyTypes;

    /// <summary>
    /// The <see cref="Keys.KeyType"/> that the user has selected.
    /// </summary>
    public IKeyType? CurrentKeyType
    {
        get => currentKeyType;
        set => SetProperty(ref currentKeyType, value);
    }
    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyTypeEditorControlViewModel"/> class.
    /// </summary>
    /// <param name="project">
    /// The project to work on.
    /// </param>
    public KeyTypeEditorControlViewModel(ITestProject project)
    {
        testProject = project;
        // Starts with an empty key type so CurrentKeyType is not null when the editor first binds
        // or saves.
        CreateNewKeyType();
    }

    #endregion Constructors
    #region Methods

    internal void CreateNewKeyType() => CurrentKeyType = new KeyType();

    /// <summary>
    /// Adds a new <see cref="IKeyType"/> object to the given <see cref="KeyTypes"/> list or finishes the editing of an existing one.
    /// </summary>
    internal void SaveKeyType()
    {
        // Matches by Identifier, not by reference, so an edited copy of an existing key type
        // updates that entry instead of adding a duplicate.
        var foundKeyType = KeyTypes.FirstOrDefault(x => x.Identifier == currentKeyType!.Identifier);
        if (foundKeyType is null)
        {
            KeyTypes.Add(CurrentKeyType!);
        }
        else     // set the new values in the old KeyType object so that the link between test case template and key type isn't lost
        {
            // Only Name, Comment and Icon are copied; any other property changed on the scratch
            // object is dropped when an existing entry is updated.
            foundKeyType.Name = currentKeyType!.Name;
            foundKeyType.Comment = currentKeyType!.Comment;
            foundKeyType.Icon = currentKeyType!.Icon;
        }
        testProject.SetDirty();
        // Replaces the saved object with a fresh one, so further edits never change the instance
        // that was just added to KeyTypes.
        CreateNewKeyType();
    }

    /// <summary>
    /// Reads the file with the given path into the icon property of the current <see cref="KeyType"/> object.
    /// </summary>
    /// <param name="fileName"></param>
    /// <exception cref="FileNotFoundException"></exception>
    internal void SetNewIcon(string fileName)
    {
        // Checked first so a missing file raises FileNotFoundException naming the path before any
        // read is tried.
        if (!File.Exists(fileName))
        {
            throw new FileNotFoundException(fileName);
        }

        CurrentKeyType!.Icon = File.ReadAllBytes(fileName);
    }

    /// <summary>
    /// Deletes a key type from the key type list.
    /// </summary>
    /// <param name="keyType"></param>
    internal void DeleteKeyType(IKeyType keyType)
    {
        // Keys still pointing at this type keep that reference; callers can use
        // GetKeysUsingKeyType and ClearKeyType to detach them.
        KeyTypes.Remove(keyType);
        testProject.SetDirty();
    }

    /// <summary>
    /// Get all <see cref="IKey"/> from the <see cref="ITestProject"/> that use the given <see cref="KeyType"/>.
    /// </summary>
    /// <param name="keyType"></param>
    /// <returns></returns>
    internal IList<IKey> GetKeysUsingKeyType(IKeyType keyType) => testProject.Keys.Where(key => key.KeyType == keyType).ToList();

    /// <summary>
    /// Sets the <see cref="KeyType"/> of the given <see cref="Keys"/> to null.
    /// </summary>
    /// <param name="keys"></param>
    internal static void ClearKeyType(IList<IKey> keys)
    {
        foreach (var key in keys)
        {
            key.KeyType = null;
        }
    }

    #endregion Methods
}
