/*
 * Snapshot of execution progress: a float progress value, the execution state and a localizable
 * status message.
 */
using System.ComponentModel;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;

public interface ITestExecutionProgress
{
    float Progress { get; }
    TestExecutionState State { get; }

    [Localizable(true)]
    string StatusMessage { get; }
}
