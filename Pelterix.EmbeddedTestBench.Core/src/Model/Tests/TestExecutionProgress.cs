using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Enums;
using CoreExceptionMessages = Pelterix.EmbeddedTestBench.Core.Resources.ExceptionMessages;
using TestExecutionState = Pelterix.EmbeddedTestBench.Core.Enums.Enums.TestExecutionState;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests
{
    /// <summary>
    /// Encapsulates a progress report from an asynchronous job.
    /// </summary>
    /// 
    /// <threadsafety>This instance is not thread-safe.</threadsafety>
    public sealed class TestExecutionProgress : ITestExecutionProgress
    {
        /// <summary>
        /// Gets the full progress report as a number between 0.0 and 1.0 inclusive.
        /// </summary>
        /// <value>
        /// Possible values:
        /// 0.0 to indicate no progress has been made
        /// 0.5 to indicate that half of the work is done
        /// 1.0 to indicate that all of the work is done
        /// </value>
        public float Progress { get; }

        /// <summary>
        /// Gets the new state of the test execution.
        /// </summary>
        /// <value>
        /// An enumeration value.
        /// </value>
        public TestExecutionState State { get; }

        /// <summary>
        /// Gets an optional status message.
        /// </summary>
        /// <value>
        /// A text message.
        /// </value>
        [System.ComponentModel.Localizable(true)]
        public string StatusMessage { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestExecutionProgress" /> class.
        /// </summary>
        /// <param name="progress">The progress as a number between 0.0 and 1.0 inclusive.</param>
        public TestExecutionProgress(float progress)
            : this(progress, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestExecutionProgress" /> class.
        /// </summary>
        /// <param name="progress">The progress as a number between 0.0 and 1.0 inclusive.</param>
        /// <param name="statusMessage">An optional status message.</param>
        public TestExecutionProgress(float progress, [System.ComponentModel.Localizable(true)] string statusMessage)
            : this(progress, TestExecutionState.Running, statusMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestExecutionProgress" /> class.
        /// </summary>
        /// <param name="progress">The progress as a number between 0.0 and 1.0 inclusive.</param>
        /// <param name="state">an enumeration value</param>
        /// <param name="statusMessage">An optional status message.</param>
        public TestExecutionProgress(float progress, TestExecutionState state, [System.ComponentModel.Localizable(true)] string statusMessage)
        {
            // Both bounds are inclusive, so 0.0 and 1.0 are accepted. A NaN value fails both
            // comparisons and is stored as it is.
            if (progress < 0.0f)
            {
                throw new ArgumentOutOfRangeException(nameof(progress), progress, CoreExceptionMessages.ProgessNotBetweenZeroAndOne);
            }
            if (progress > 1.0f)
            {
                throw new ArgumentOutOfRangeException(nameof(progress), progress, CoreExceptionMessages.ProgessNotBetweenZeroAndOne);
            }
            Progress = progress;
            // Callers that give no state get Continue through the shorter constructors.
            State = state;
            // The message may be empty but not null. The single-argument constructor passes an
            // empty string for this reason.
            StatusMessage = statusMessage ?? throw new ArgumentNullException(nameof(statusMessage));
        }
    }
}
