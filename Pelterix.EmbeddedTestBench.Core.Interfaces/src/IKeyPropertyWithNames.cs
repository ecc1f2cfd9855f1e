using System.Reflection;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// Connects a key property to the names it uses in the UI and in CSV output.
/// </summary>
public interface IKeyPropertyWithNames
{
    /// <summary>
    /// Stores the property info for the key for which "this" property will be used.
    /// </summary>
    PropertyInfo IKeyProperty { get; set; }
    /// <summary>
    /// This name will be used in the UI, if it is different from the PropertyName of the keyobject.
    /// </summary>
    string DisplayName { get; set; }
    /// <summary>
    /// This name will be used in the csv file, if it is different from the PropertyName of the keyobject.
    /// </summary>
    string CsvColumnName { get; set; }
}
