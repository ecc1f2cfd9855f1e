namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

/// <summary>
/// Finds the property editor registered under an editor GUID.
/// </summary>
public interface IPropertyEditorProvider : ICache<Guid, IPropertyEditorMetadata>
{
}
