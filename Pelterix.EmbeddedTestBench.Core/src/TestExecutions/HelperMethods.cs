using Pelterix.EmbeddedTestBench.Core.Enums.Resources;
using System;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

internal static class HelperMethods
{
    /// <summary>
    /// Every TestExecutionState member needs an arm here. Any other value, such as a cast integer,
    /// throws NotImplementedException.
    /// </summary>
    public static string ToLocalizedString(Enums.Enums.TestExecutionState testExecutionState) =>
    testExecutionState switch
    {
        Enums.Enums.TestExecutionState.Pending => StringLUT.ENUM_TestStepExecutionStates_Pending,
        Enums.Enums.TestExecutionState.Running => StringLUT.ENUM_TestStepExecutionStates_Running,
        Enums.Enums.TestExecutionState.Waiting => StringLUT.ENUM_TestStepExecutionStates_Waiting,
        Enums.Enums.TestExecutionState.Skipped => StringLUT.ENUM_TestStepExecutionStates_Skipped,
        Enums.Enums.TestExecutionState.Passed => StringLUT.ENUM_TestStepExecutionStates_Passed,
        Enums.Enums.TestExecutionState.Failed => StringLUT.ENUM_TestStepExecutionStates_Failed,
        Enums.Enums.TestExecutionState.Cancelled => StringLUT.ENUM_TestStepExecutionStates_Cancelled,
        _ => throw new NotImplementedException()
    };
}
