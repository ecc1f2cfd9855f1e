using System;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.UI;



/// <summary>
/// Interface for a <see cref="PropertyEditorAttribute"/>. Do not implement! Use <see cref="PropertyEditorAttribute"/> instead.
/// </summary>
public interface IPropertyEditorAttribute
{
    #region Properties

    /// <summary>
    /// Identifies the custom editor for the decorated property, matching the EditorGuid exposed by
    /// property attributes.
    /// </summary>
    public Guid EditorGuid { get; }

    #endregion
}
