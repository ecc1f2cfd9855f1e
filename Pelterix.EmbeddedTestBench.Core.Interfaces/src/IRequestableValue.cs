using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// A value asked from the user during a run.
/// </summary>
public interface IRequestableValue : IXmlExportable, INotifyPropertyChanged, ICanBeDirty, IDeepCopyable<IRequestableValue>
{
    string DisplayName { get; set; }
    /// <summary>
    /// A text, not a Type.
    /// </summary>
    string DataType { get; }
    string Description { get; set; }
    /// <summary>
    /// Is a text describing a default value if there is one.
    /// Is <strong>null</strong> or <see cref="string.Empty" /> if there is no default value to be shown.
    /// </summary>
    string DefaultValueDescriptionText { get; }

    /// <summary>
    /// Tries to set this request value.
    /// </summary>
    /// <returns>An error message describing the problem (if any), otherwise the value be set.</returns>

    [return: Localizable(true)]
    string Validate(string value);

    /// <summary>
    /// Tries to set this request value without validation.
    /// </summary>
    void SetValue(string value);

    /// <summary>
    /// Resets a value to its default.
    /// </summary>
    void ResetToDefaultValue();
}
