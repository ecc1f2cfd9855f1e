/*
 * Runs one test plan from the console and measures how long it takes. StartExecutionAsync resets
 * the plan, starts the stopwatch and executes the plan with a ConsoleTestExecutionContext, passing
 * this engine as the signal awaiter, so steps that need confirmation end up in Wait. Wait blocks
 * until a key is pressed or, with redirected input, a line is read, and cancels the run when input
 * has ended. TestPlanExecutionTime reads the stopwatch directly, so it grows while the plan runs.
 */
using Pelterix.EmbeddedTestBench.CLI.Resources;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.TestExecutions;

using System;
using System.CommandLine;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Pelterix.EmbeddedTestBench.CLI.Helper;

[SuppressMessage("Maintainability", "S2094:Classes should not be empty", Justification = "Some steps can be of no need for input. Therefor there is no reason to implement some implementations that are called, but can have empty body.")]
internal sealed class SlimTestExecutionEngine : ISignalAwaiter
{
    private readonly Stopwatch elapsedTime;
    private readonly TestPlan testPlan;
    private readonly FileInfo testPlanFile;
    private readonly IInternalPluginLoader internalPluginLoader;

    public TimeSpan TestPlanExecutionTime => elapsedTime.Elapsed;

    public SlimTestExecutionEngine(TestPlan testPlan, FileInfo testPlanFile, IInternalPluginLoader internalPluginLoader)
    {
        this.testPlan = testPlan ?? throw new ArgumentNullException(nameof(testPlan));
        this.testPlanFile = testPlanFile ?? throw new ArgumentNullException(nameof(testPlanFile));
        this.internalPluginLoader = internalPluginLoader ?? throw new ArgumentNullException(nameof(internalPluginLoader));
        elapsedTime = new Stopwatch();
    }

    public async Task Wait(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Polling every 50 ms instead of blocking in ReadKey lets a cancellation request be
        // noticed between polls.
        TimeSpan waitTimeSpan = TimeSpan.FromMilliseconds(50);

        await Console.Out.WriteLineAsync(Texts.ManualTestStepNeedsUserInteraction).ConfigureAwait(false);

        // Once cancellation is requested the condition stays true, but Task.Delay then throws
        // OperationCanceledException, so the loop does not spin. Redirected input has no keys
        // (KeyAvailable throws there): a line of it confirms the step, and its end cancels the run.
        while (!Console.IsInputRedirected && !Console.KeyAvailable || cancellationToken.IsCancellationRequested)
        {
            await Task.Delay(waitTimeSpan, cancellationToken).ConfigureAwait(false);
        }

        // With redirected input the loop above is skipped; one line is consumed here as the
        // confirmation.
        if (Console.IsInputRedirected && Console.ReadLine() is null)
        {
            await Console.Error.WriteLineAsync(Texts.InputEnded).ConfigureAwait(false);
            throw new OperationCanceledException();
        }

        // The key is taken, so it does not reach the next prompt.
        if (!Console.IsInputRedirected)
        {
            Console.ReadKey(true);
        }

        cancellationToken.ThrowIfCancellationRequested();

        await Console.Out.WriteLineAsync(Texts.ManualTestStepContinuingExecution).ConfigureAwait(false);
    }

    public async Task StartExecutionAsync(IConsole console, CancellationToken cancellationToken)
    {
        ConsoleProgressWriter progressWriter = new(console);
        CurrentThreadProgressReporter threadProgressReporter = new();

        // The same engine instance is the context's awaiter and the awaiter argument to
        // ExecuteAsync below.
        ConsoleTestExecutionContext context = new(internalPluginLoader, testPlanFile, this, console);

        testPlan.Reset();
        elapsedTime.Start();

        progressWriter.WriteBeforeExecution(testPlan);

        try
        {
            // Only TestFailedException is caught; OperationCanceledException or any other
            // exception propagates and skips the stop and summary below.
            await testPlan.ExecuteAsync(context, this, progressWriter, threadProgressReporter, cancellationToken).ConfigureAwait(false);
        }
        catch (TestFailedException testFailedException)
        {
            // this is expected in abort-on-fail scenarios
            Trace.TraceInformation(testFailedException.ToString());
        }

        // Reached after a normal finish or a caught test failure, so the summary gets the time up
        // to that point.
        elapsedTime.Stop();

        progressWriter.WriteAfterExecution(testPlan, elapsedTime.Elapsed);
    }
}
