using System.Drawing;
using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;

namespace Pelterix.EmbeddedTestBench.Core.Attributes.Tests;

/// <summary>
/// Marks a class as a test step type with the given GUID.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class TestStepTypeAttribute : ResourceLocalizedAttribute, ITestStepTypeAttribute
{
    /// <inheritdoc />
    public Guid ID { get; }

    /// <inheritdoc />
    public bool AwaitsUserAction { get; set; }

    /// <summary>
    /// GUID of the editor that shows the result details, if the step type has one.
    /// </summary>
    public string? ResultDetailsEditor { get; set; }

    /// <inheritdoc />
    public Guid? ResultDetailsEditorGuid => ResultDetailsEditor is null ? null : Guid.Parse(ResultDetailsEditor);

    public TestStepTypeAttribute(string id)
    {
        ID = Guid.Parse(id);
    }

    /// <summary>
    /// The icon stored under the display name key plus "_Icon" in the resource class; null (no
    /// icon) when there is none.
    /// </summary>
    public Bitmap RetrieveIcon()
        => (DisplayNameResourceKey is null ? null : GetResourceManager()?.GetObject(DisplayNameResourceKey + "_Icon") as Bitmap)!;
}
