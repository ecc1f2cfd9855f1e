/*
 * Turns the start and end events of a test run, its repeats and the result export into lines of
 * text on the console. Progress goes to the standard output, and only the failed export goes to
 * the standard error. Each message is a resource text filled in through one helper that formats
 * with the current culture. The run engine calls the matching overload at each level, from the
 * whole plan down to a single step.
 */
using Pelterix.EmbeddedTestBench.CLI.Resources;
using Pelterix.EmbeddedTestBench.Core.Enums.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

using System;
using System.CommandLine;
using System.CommandLine.IO;
using System.Globalization;
using System.IO;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

/// <summary>
/// Writes the progress of a run and of the export to the standard output of the console. Indexes
/// come in zero-based and are printed one-based.
/// </summary>
internal sealed class ConsoleProgressWriter : ITestExecutionWriter
{
    /// <summary>
    /// Both output streams are taken from this console, which the constructor requires to be
    /// non-null.
    /// </summary>
    private readonly IConsole console;

    public ConsoleProgressWriter(IConsole console)
    {
        this.console = console ?? throw new ArgumentNullException(nameof(console));
    }

    private void WriteLine(string format, params object?[] args)
    {
        // Formats with the current culture, so numbers and the plan's execution time follow the
        // user's regional settings; a null argument, such as a missing display name, is written as
        // an empty string.
        console.Out.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
    }

    public void WriteTestPlan(string filePath) => WriteLine(Texts.ProgressTestPlanFile, filePath);

    /// <summary>
    /// Nothing is written without an output folder, since nothing is exported then.
    /// </summary>
    public void WriteExportTestResults(DirectoryInfo? outputFolder)
    {
        if (outputFolder is not null)
        {
            WriteLine(Texts.ExportTestResults, outputFolder.FullName);
        }
    }

    /// <summary>
    /// Written without formatting, since the success and failure texts take no arguments; the
    /// failure goes to the error stream so it stands apart from progress.
    /// </summary>
    public void WriteExportTestResultsSucceeded() => console.Out.WriteLine(Texts.ExportTestResultsSucceeded);

    public void WriteExportTestResultsFailed() => console.Error.WriteLine(Texts.ExportTestResultsFailed);

    public void WriteBeforeExecution(ITestPlan testPlan) => console.Out.WriteLine(Texts.ProgressTestPlanStarted);

    /// <summary>
    /// For a plain executable the display name is only shown if it implements
    /// ITestExecutableWithDisplayName; otherwise the argument is null. For example, index 0 of 3
    /// prints as 1 of 3.
    /// </summary>
    public void WriteBeforeExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables) =>
        WriteLine(Texts.ProgressTestSpecificationStarted, testExecutableIndex + 1, numberOfTestExecutables, (testExecutable as ITestExecutableWithDisplayName)?.DisplayName);

    public void WriteBeforeExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications) =>
        WriteLine(Texts.ProgressTestSpecificationStarted, testSpecificationIndex + 1, numberOfTestSpecifications, testSpecificationExecution.TestSpecification?.DisplayName);

    public void WriteBeforeExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases) =>
        WriteLine(Texts.ProgressTestCaseStarted, testCaseIndex + 1, numberOfTestCases, testCaseExecution.TestCase?.DisplayName);

    public void WriteBeforeExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps) =>
        WriteLine(Texts.ProgressTestStepStarted, testStepIndex + 1, numberOfTestSteps, testStepExecution.DisplayName);

    public void WriteAfterExecution(ITestPlan testPlan, TimeSpan executionTime) => WriteLine(Texts.ProgressTestPlanFinished, executionTime);

    public void WriteAfterExecution(ITestExecutable testExecutable, int testExecutableIndex, int numberOfTestExecutables) =>
        WriteLine(Texts.ProgressTestSpecificationFinished, testExecutableIndex + 1, numberOfTestExecutables, (testExecutable as ITestExecutableWithDisplayName)?.DisplayName, testExecutable.State.GetDisplayName());

    public void WriteAfterExecution(ITestSpecificationExecution testSpecificationExecution, int testSpecificationIndex, int numberOfTestSpecifications) =>
        WriteLine(Texts.ProgressTestSpecificationFinished, testSpecificationIndex + 1, numberOfTestSpecifications, testSpecificationExecution.TestSpecification?.DisplayName, testSpecificationExecution.State.GetDisplayName());

    public void WriteAfterExecution(ITestCaseExecution testCaseExecution, int testCaseIndex, int numberOfTestCases) =>
        WriteLine(Texts.ProgressTestCaseFinished, testCaseIndex + 1, numberOfTestCases, testCaseExecution.TestCase?.DisplayName, testCaseExecution.State.GetDisplayName());

    /// <summary>
    /// Besides the finished state, a step also prints its actual result as a fifth argument.
    /// </summary>
    public void WriteAfterExecution(ITestStepExecution testStepExecution, int testStepIndex, int numberOfTestSteps) =>
        WriteLine(Texts.ProgressTestStepFinished, testStepIndex + 1, numberOfTestSteps, testStepExecution.DisplayName, testStepExecution.State.GetDisplayName(), testStepExecution.ActualResult);

    /// <summary>
    /// The repeat position is printed as given, without the one-based shift applied to the indexes.
    /// </summary>
    public void PostTestSpecificationRepeat(int pos) => WriteLine(Texts.ProgressTestSpecificationRepeat, pos);

    public void PostTestCaseRepeat(int pos) => WriteLine(Texts.ProgressTestCaseRepeat, pos);
}
