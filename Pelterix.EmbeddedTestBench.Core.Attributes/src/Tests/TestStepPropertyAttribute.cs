using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Tests;

/// <summary>
/// Marks a property of a test step type as consumed (input) or provided (output) by the step.
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class TestStepPropertyAttribute : ResourceLocalizedAttribute, ITestStepPropertyAttribute
{
    /// <inheritdoc />
    public Guid ID { get; }

    /// <inheritdoc />
    public StepPropertyDirection Direction { get; }

    /// <inheritdoc />
    public bool HasDeferredValue { get; set; }

    /// <summary>
    /// GUID of a custom editor; without it the default editor is used.
    /// </summary>
    public string? Editor { get; set; }

    /// <inheritdoc />
    public Guid EditorGuid => Editor is null ? Guid.Empty : Guid.Parse(Editor);

    public TestStepPropertyAttribute(string id, StepPropertyDirection direction)
    {
        ID = Guid.Parse(id);
        Direction = direction;
    }
}
