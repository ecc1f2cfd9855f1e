using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Model;
using Pelterix.EmbeddedTestBench.Core.Resources;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Trace = System.Diagnostics.Trace;

namespace Pelterix.EmbeddedTestBench.Core.TestExecutions;

/// <summary>
/// Executes a test plan and handles signal requests during the execution.
/// </summary>
#pragma warning disable CA1001 // Cancellation agreement not make sense in here, Dispose Pattern is implemented
internal sealed class CoreTestExecutionEngine : ModelBase, ISignalAwaiter, IDisposable
#pragma warning restore CA1001
{
    /// <summary>
    /// Static, so one lock is shared by every engine instance; it only guards the writes to
    /// PendingSignalRequest.
    /// </summary>
    private static readonly object waitLock = new();
    private readonly Stopwatch elapsedTime;

    private readonly ManualResetEventSlim manualResetEvent;
    private bool disposed;
    private ITestPlan testPlan;
    /// <summary>
    /// Volatile so reads of IsRunning see the latest write without taking a lock.
    /// </summary>
    private volatile bool isRunning;

    private CancellationTokenSource cancellationTokenSource;

    /// <summary>
    /// Initializes a new instance of <see cref="CoreTestExecutionEngine"/>.
    /// </summary>
    /// <param name="testPlan">Test plan which should be executed.</param>
    /// <exception cref="ArgumentNullException">Thrown when null is provided as test plan.</exception>
    public CoreTestExecutionEngine(ITestPlan testPlan)
    {
        this.testPlan = testPlan ?? throw new ArgumentNullException(nameof(testPlan));
        cancellationTokenSource = new CancellationTokenSource();
        manualResetEvent = new ManualResetEventSlim();
        elapsedTime = new Stopwatch();
    }

    /// <summary>
    /// Raised when the test execution failed.
    /// </summary>
    public event EventHandler<TestExecutionErrorEventArgs>? TestExecutionError;

    /// <summary>
    /// Raised when the test execution finished.
    /// </summary>
    public event EventHandler? TestExecutionFinished;

    /// <summary>
    /// Gets or sets the test plan which is executed.
    /// </summary>
    public ITestPlan TestPlan
    {
        get => testPlan;
        set => SetProperty(ref testPlan, value);
    }

    /// <inheritdoc />
    public bool PendingSignalRequest { get; private set; }

    /// <summary>
    /// Gets whether the test plan is currently executed.
    /// </summary>
    public bool IsRunning
    {
        get => isRunning;
        private set
        {
            isRunning = value;
            InvokePropertyChanged(nameof(IsRunning));
        }
    }

    /// <summary>
    /// Gets whether a cancellation of the execution was requested.
    /// </summary>
    public bool IsCancellationPending => cancellationTokenSource.IsCancellationRequested;

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs its body only once. From the finalizer (disposing false) only the flag is set and the
    /// token source and reset event are not touched.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            cancellationTokenSource.Dispose();
            manualResetEvent.Dispose();
        }

        disposed = true;
    }

    ~CoreTestExecutionEngine() => Dispose(false);

    private async Task ExecuteTestPlanAsync(ITestExecutionContext context, ITestProgressReporter progressReporter)
    {
        elapsedTime.Start();
        IsRunning = true;

        TestExecutionTraceWriter traceWriter = new();
        traceWriter.WriteBeforeExecution(testPlan);

        try
        {
            // ConfigureAwait(true) resumes on the captured context, if any, so the finally block
            // and its events run there.
            await testPlan
                .ExecuteAsync(context, this, traceWriter, progressReporter, cancellationTokenSource.Token)
                    .ConfigureAwait(true);
        }
        catch (TestFailedException exc)
        {
            // Trace
            Trace.TraceError(exc.ToString());

            // Event
            TestExecutionError?.Invoke(this, new TestExecutionErrorEventArgs(exc));
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        finally
        {
            // Runs after success, failure, cancellation and any other exception, so
            // TestExecutionFinished is always raised. A cancelled run raises no
            // TestExecutionError.
            elapsedTime.Stop();
            IsRunning = false;

            traceWriter.WriteAfterExecution(testPlan, elapsedTime.Elapsed);

            TestExecutionFinished?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Blocks until ConfirmSignal sets the event. Cancelling the token throws
    /// OperationCanceledException instead.
    /// </summary>
    private void RequestSignal(CancellationToken cancellationToken) => manualResetEvent.Wait(cancellationToken);

    /// <summary>
    /// Starts the execution of the test plan.
    /// </summary>
    public Task StartAsync(ITestExecutionContext context, ITestProgressReporter progressReporter)
    {
        ArgumentNullException.ThrowIfNull(context, nameof(context));
        ArgumentNullException.ThrowIfNull(progressReporter, nameof(progressReporter));

        if (IsRunning)
        {
            throw new InvalidOperationException(ExceptionMessages.TestExecutionEngineAlreadyRunning);
        }

        // A cancelled source cannot be reset, so each start needs a new one. Otherwise a Stop from
        // an earlier run would cancel this one at once. It is replaced only once no run holds it.
        cancellationTokenSource = new CancellationTokenSource();

        testPlan.Reset();
        // Stopwatch.Start adds to the time already measured, so the previous run's elapsed time is
        // cleared here.
        elapsedTime.Reset();
        return ExecuteTestPlanAsync(context, progressReporter);
    }

    /// <summary>
    /// Requests the cancellation of the running execution.
    /// </summary>
    public void Stop()
    {
        // Throws when idle, so callers must check IsRunning first.
        if (!IsRunning)
        {
            throw new InvalidOperationException(ExceptionMessages.TestExecutionEngineNotRunning);
        }

        cancellationTokenSource.Cancel();
    }

    /// <inheritdoc />
    public Task Wait(CancellationToken cancellationToken)
    {
        // Reset first, so a ConfirmSignal from an earlier request does not release this wait
        // immediately.
        manualResetEvent.Reset();

        lock (waitLock)
        {
            PendingSignalRequest = true;
        }

        // The blocking wait holds a thread-pool thread until it is confirmed or cancelled. If the
        // token is already cancelled, the task ends cancelled without running.
        return Task.Run(() => RequestSignal(cancellationToken), cancellationToken);
    }

    /// <inheritdoc />
    public void ConfirmSignal()
    {
        manualResetEvent.Set();

        lock (waitLock)
        {
            PendingSignalRequest = false;
        }
    }
}
