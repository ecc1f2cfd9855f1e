namespace Pelterix.EmbeddedTestBench.Core.Attributes.UI;

/// <summary>
/// Marks the static dependency property field of a result details editor that holds the result
/// details value.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class ResultDetailsValueDependencyPropertyAttribute : Attribute
{
}
