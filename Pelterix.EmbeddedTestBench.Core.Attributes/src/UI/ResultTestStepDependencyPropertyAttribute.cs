namespace Pelterix.EmbeddedTestBench.Core.Attributes.UI;

/// <summary>
/// Marks the static dependency property field of a result details editor that holds the test
/// step whose result is shown.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public sealed class ResultTestStepDependencyPropertyAttribute : Attribute
{
}
