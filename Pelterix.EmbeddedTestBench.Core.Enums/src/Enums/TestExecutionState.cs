using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Enums.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Enums.Enums;

/// <summary>
/// Pending is 0, so a default value reads as Pending.
/// </summary>
public enum TestExecutionState
{
    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Pending))]
    Pending,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Running))]
    Running,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Waiting))]
    Waiting,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Skipped))]
    Skipped,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Passed))]
    Passed,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Failed))]
    Failed,

    [DisplayNameResource(typeof(StringLUT), nameof(StringLUT.ENUM_TestStepExecutionStates_Cancelled))]
    Cancelled,
}

public static class TestExecutionStateExtension
{
    /// <summary>
    /// An undefined value or a member without the attribute yields an empty string, never null.
    /// </summary>
    public static string GetDisplayName(this TestExecutionState executionState)
    {
        // Finds the field by member name; a cast integer with no member, such as 99, finds none.
        var field = typeof(TestExecutionState).GetField(executionState.ToString());
        var displayNameAttribute = field?.GetCustomAttribute<DisplayNameResourceAttribute>();
        return displayNameAttribute?.LocalizedDisplayName() ?? string.Empty;
    }
}
