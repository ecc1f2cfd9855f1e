namespace Pelterix.EmbeddedTestBench.Core.Attributes.UI;

/// <summary>
/// Marks the static dependency property field of a property editor that holds the edited value.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class PropertyEditorEditValueDependencyPropertyAttribute : Attribute
{
}
