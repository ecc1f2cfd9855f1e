using Pelterix.EmbeddedTestBench.Client.Resources;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using static Pelterix.EmbeddedTestBench.Core.Model.Keys.Key;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Dialog;

/// <summary>
/// Reads a semicolon-separated CSV, maps its header to key properties by column name, and adds or
/// updates project keys, asking before it creates missing types or categories.
/// </summary>
public sealed class KeyImportDialogViewModel : ModelBase
{
    /// <summary>
    /// The current test project.
    /// </summary>
    private readonly ITestProject project;

    /// <summary>
    /// The path of the csv file.
    /// </summary>
    private string filePath;

    /// <summary>
    /// The names of the column headers for each imported key property.
    /// </summary>
    private ObservableCollection<IKeyPropertyWithNames> relevantKeyPropertiesNames;

    /// <summary>
    /// A list of all Columns of the csv file.
    /// </summary>
    private IList<string> columnNames;

    /// <summary>
    /// All lines of the csv except the headerline.
    /// </summary>
    private readonly IList<string> fileLines;

    /// <summary>
    /// Bool to determine whether all existing keys from a testproject should be deleted before import.
    /// </summary>
    private bool deleteExistingKeys;

    #region Properties

    /// <summary>
    /// Path to the csv file.
    /// </summary>
    public string FilePath
    {
        get => filePath;
        set => SetProperty(ref filePath, value);
    }

    /// <summary>
    /// The names of the column headers for each imported key property.
    /// </summary>
    public ObservableCollection<IKeyPropertyWithNames> RelevantKeyPropertiesNames
    {
        get => relevantKeyPropertiesNames;
        private set => SetProperty(ref relevantKeyPropertiesNames, value);
    }

    /// <summary>
    /// The column names of the given csv file that will be imported.
    /// </summary>
    public IList<string> ColumnNames
    {
        get => columnNames;
        private set => SetProperty(ref columnNames, value);
    }

    /// <summary>
    /// Bool to determine whether all existing keys from a testproject should be deleted before import.
    /// </summary>
    public bool DeleteExistingKeys
    {
        get => deleteExistingKeys;
        set => SetProperty(ref deleteExistingKeys, value);
    }
    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyImportDialogViewModel"/> class.
    /// </summary>
    public KeyImportDialogViewModel(ITestProject testProject)
    {
        project = testProject;
        relevantKeyPropertiesNames = new ObservableCollection<IKeyPropertyWithNames>();
        foreach (IKeyPropertyWithNames csvColumn in Key.GetCsvRelevantProperties())
        {
            csvColumn.DisplayName = csvColumn.CsvColumnName;
            relevantKeyPropertiesNames.Add(csvColumn);
        }
        columnNames = new List<string>();
        fileLines = new List<string>();
        filePath = string.Empty;
    }

    #endregion Constructors

    #region Methods

    internal void LoadFile(string fileName)
    {
        FilePath = fileName;

        if (string.IsNullOrEmpty(FilePath))
        {
            _ = MessageBox.Show(
                StringLUT.VM_KeyImport_MissingFile,
                StringLUT.Error,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }
        if (!File.Exists(FilePath))
        {
            _ = MessageBox.Show(
                StringLUT.VM_KeyImport_FileDoesntExist,
                StringLUT.Error,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            return;
        }

        // The file is read here, but no keys are created until ImportKeys runs.
        ImportFromCsv();
    }

    /// <summary>
    /// Runs separately from ImportKeys, so the caller decides the order when DeleteExistingKeys is
    /// set.
    /// </summary>
    internal void DeleteKeys() => project.Keys.Clear();

    internal void ImportKeys()
    {
        if (fileLines.Count == 0)
        {
            _ = MessageBox.Show(StringLUT.VM_KeyImport_FileDoesntContainKeyData, StringLUT.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // Indices are built from the header read at load time; a property whose column is absent
        // gets index -1.
        var csvIndices = CreateIndicesForProperties();

        foreach (var csvLine in fileLines)
        {
            try
            {

                var result = Key.CreateKeyFromCsv(csvIndices, csvLine, ";");
                var newKey = result.Item1;


                // link keyType and keyCategory to an existing entry.
                var foundKeyType = project.KeyTypes.FirstOrDefault(
                    x => x.Name == result.Item2
                    );
                var foundKeyCategory = project.KeyCategories.FirstOrDefault(
                    x => x.Name == result.Item3
                    );

                // When both are missing one question covers both; answering no leaves both null
                // for this key.
                if (foundKeyType is null && foundKeyCategory is null && !string.IsNullOrWhiteSpace(result.Item2) && !string.IsNullOrWhiteSpace(result.Item3))
                {
                    var question = StringLUT.VM_KeyImport_TypeAndCategoryMissing;
                    if (MessageBox.Show(string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        question, result.Item2, result.Item3), StringLUT.Information,
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        foundKeyType = new KeyType { Name = result.Item2 };
                        foundKeyCategory = new KeyCategory { Name = result.Item3 };
                        project.KeyTypes.Add(foundKeyType);
                        project.KeyCategories.Add(foundKeyCategory);
                    }
                }
                else if (foundKeyType is null && !string.IsNullOrWhiteSpace(result.Item2))
                {
                    var question = StringLUT.VM_KeyImport_TypeMissing;
                    if (MessageBox.Show(string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        question, result.Item2), StringLUT.Information,
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        foundKeyType = new KeyType { Name = result.Item2 };
                        project.KeyTypes.Add(foundKeyType);
                    }
                }
                else if (foundKeyCategory is null && !string.IsNullOrWhiteSpace(result.Item3))
                {
                    var question = StringLUT.VM_KeyImport_CategoryMissing;
                    if (MessageBox.Show(string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        question, result.Item3), StringLUT.Information,
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        foundKeyCategory = new KeyCategory { Name = result.Item3 };
                        project.KeyCategories.Add(foundKeyCategory);
                    }
                }

                // Overwrites any type or category that CreateKeyFromCsv may have set, including
                // with null.
                newKey.Category = foundKeyCategory;
                newKey.KeyType = foundKeyType;

                // link key internally if a key with the same identifier already exists.

                var foundKey = project.Keys.FirstOrDefault(x => x.Identifier == newKey.Identifier && !string.IsNullOrWhiteSpace(newKey.Identifier));
                if (foundKey is null)
                {
                    project.Keys.Add(newKey);
                }

                else
                {
                    // Updates the existing object in place so references to it stay valid.
                    foundKey.UseValuesFrom(newKey);
                }
            }
            catch (IndexOutOfRangeException) // something in the line is missing thus making it invalid, i.e. number of elements in line smaller than number of entries in csv header
            {
                var message = StringLUT.VM_KeyImport_LineIsInvalid;
                MessageBox.Show(string.Format(System.Globalization.CultureInfo.InvariantCulture, message, csvLine),
                    StringLUT.Error, MessageBoxButton.OK);
            }
        }
    }

    /// <summary>
    /// Create a list of indices for each entry of the relevant key properties.
    /// </summary>
    /// <returns><see cref="IList{T}"/> of Tuples of the columns index and the column name of the current property.</returns>
    private IList<Tuple<int, string>> CreateIndicesForProperties()
    {
        IList<Tuple<int, string>> indices = new List<Tuple<int, string>>();
        foreach (IKeyPropertyWithNames kv in RelevantKeyPropertiesNames)
        {
            // Column names are matched exactly, case included; a missing column yields -1.
            int index = ColumnNames.IndexOf(kv.CsvColumnName);
            indices.Add(new(index, kv.DisplayName));
        }
        return indices;
    }

    /// <summary>
    /// The first line becomes ColumnNames and every later line is kept, including blank lines,
    /// which reach the key parser as data.
    /// </summary>
    private void ImportFromCsv(string separator = ";")
    {
        using FileStream stream = File.OpenRead(FilePath);
        using StreamReader reader = new(stream, System.Text.Encoding.UTF8);

        string? line = reader.ReadLine(); // read first line and split at separator into Column Names.

        // An empty file keeps the previous header and lines, because the clear below is not
        // reached.
        if (line is null)
        {
            _ = MessageBox.Show(StringLUT.VM_KeyImport_FileDoesntContainKeyData, StringLUT.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        ColumnNames = line.Split(separator);
        // Clearing here lets a second load replace the lines of the first instead of adding to
        // them.
        fileLines.Clear();

        while ((line = reader.ReadLine()) is not null)
        {
            fileLines.Add(line);
        }


    }
    #endregion Methods
}
