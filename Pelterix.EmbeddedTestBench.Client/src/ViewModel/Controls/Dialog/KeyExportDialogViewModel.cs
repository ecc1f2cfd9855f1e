using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Keys;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Model.Keys;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Pelterix.EmbeddedTestBench.Client.ViewModel.Controls.Dialog;

/// <summary>
/// Writes the given keys to a semicolon-separated UTF-8 file, with the columns in the order the
/// user sets in RelevantKeyPropertiesNames.
/// </summary>
public sealed class KeyExportDialogViewModel : ModelBase
{
    /// <summary>
    /// Keys to export to the csv file.
    /// </summary>
    private readonly IList<IKey> keys;

    /// <summary>
    /// The path of the csv file.
    /// </summary>
    private string filePath;

    /// <summary>
    /// The names of the column headers for each exported key property.
    /// </summary>
    private ObservableCollection<IKeyPropertyWithNames> relevantKeyPropertiesNames;

    #region Properties

    /// <summary>
    /// The path of the csv file.
    /// </summary>
    public string FilePath
    {
        get => filePath;
        set => SetProperty(ref filePath, value);
    }

    /// <summary>
    /// The names of the column headers for each exported key property.
    /// </summary>
    public ObservableCollection<IKeyPropertyWithNames> RelevantKeyPropertiesNames
    {
        get => relevantKeyPropertiesNames;
        private set => SetProperty(ref relevantKeyPropertiesNames, value);
    }
    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="KeyExportDialogViewModel"/> class.
    /// </summary>
    /// <param name="keys"></param>
    public KeyExportDialogViewModel(IList<IKey> keys)
    {
        this.keys = keys;
        relevantKeyPropertiesNames = new ObservableCollection<IKeyPropertyWithNames>();
        foreach (IKeyPropertyWithNames csvColumn in Key.GetCsvRelevantProperties())
        {
            // The header text defaults to each property's CSV column name.
            csvColumn.DisplayName = csvColumn.CsvColumnName;
            relevantKeyPropertiesNames.Add(csvColumn);
        }
    }

    #endregion Constructors

    #region Methods

    internal void MoveKeyValueDown(KeyPropertyWithNames kv)
    {
        var currentIndex = RelevantKeyPropertiesNames.IndexOf(kv);
        // The last column stays in place; an item that is not in the list gives index -1 and is
        // moved to index 0.
        if (currentIndex < RelevantKeyPropertiesNames.Count - 1)
        {
            RelevantKeyPropertiesNames.Move(currentIndex, currentIndex + 1);
        }
    }

    internal void MoveKeyValueUp(KeyPropertyWithNames kv)
    {
        var currentIndex = RelevantKeyPropertiesNames.IndexOf(kv);
        // The first column stays in place, and index -1 for an unknown item is also not moved.
        if (currentIndex > 0)
        {
            RelevantKeyPropertiesNames.Move(currentIndex, currentIndex - 1);
        }
    }

    /// <summary>
    /// Returns false only on IOException; other write failures, such as a denied path, are thrown
    /// to the caller.
    /// </summary>
    internal bool exportCsv()
    {
        var sb = new StringBuilder();
        sb.AppendLine(CsvWriteHeader());
        foreach (var key in keys)
        {
            // Each row uses the current column order, so rows line up with the header written
            // above.
            sb.AppendLine(key.KeyToCsvSorted(RelevantKeyPropertiesNames.ToList(), ";"));
        }

        try
        {
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Every column name is followed by the separator, so the header ends with a trailing one, e.g.
    /// "A;B;" for two columns.
    /// </summary>
    private string CsvWriteHeader(string separator = ";")
    {
        var sb = new StringBuilder();
        foreach (KeyPropertyWithNames property in RelevantKeyPropertiesNames.Cast<KeyPropertyWithNames>())
        {
            sb.Append(property.CsvColumnName);
            sb.Append(separator);
        }
        return sb.ToString();
    }
    #endregion Methods
}
