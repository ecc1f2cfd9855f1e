/*
 * Decides export purely from the enabled flag of the underlying test definition, whatever objects
 * exist. Executions and runs are followed up to their specification, case or step, and that
 * object's IsEnabled decides. The ITestExecutable overload dispatches by runtime type to these
 * checks. The export type and the hardware and key flags are set once in the constructor.
 */
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Export.Decider;

internal sealed class EnabledExportDecider : IExportElementDecider
{
    public Core.Enums.Enums.ExportType CurrentExportType { get; private set; }
    public bool ExportHardware { get; private set; }
    public bool ExportKeys { get; private set; }

    public EnabledExportDecider(Core.Enums.Enums.ExportType currentExportType, bool exportHardware, bool exportKeys)
    {
        CurrentExportType = currentExportType;
        ExportHardware = exportHardware;
        ExportKeys = exportKeys;
    }

    /// <summary>
    /// Returns true in every case and reads no instance state; the same holds for
    /// ShouldKeysBeExported.
    /// </summary>
    public static bool ShouldHardwareBeExported()
    {
        return true;
    }

    public static bool ShouldKeysBeExported()
    {
        return true;
    }

    /// <summary>
    /// Specification and case runs and specification, case and step executions are routed here.
    /// Other objects fall to the default arm and throw.
    /// </summary>
    public bool ShouldBeExported(ITestExecutable testExecutable)
    {
        // Arm order matters for objects implementing several interfaces; for example, a
        // specification run is tested before a specification execution. A case run has no overload
        // of its own here, so it is judged through its parent case execution, and thus by the
        // case's flag. A null argument also lands in the default arm.
        var result = testExecutable switch
        {
            ITestSpecificationExecutionRun testSpecificationExecutionRun => ShouldBeExported(testSpecificationExecutionRun),
            ITestSpecificationExecution testSpecificationExecution => ShouldBeExported(testSpecificationExecution),
            ITestCaseExecution testCaseExecution => ShouldBeExported(testCaseExecution),
            ITestCaseExecutionRun testCaseExecutionRun => ShouldBeExported(testCaseExecutionRun.TestCaseExecution),
            ITestStepExecution testStepExecution => ShouldBeExported(testStepExecution),

            _ => throw new NotImplementedException()
        };

        return result;
    }

    public bool ShouldBeExported(ITestSpecification testSpecification)
    {
        if (testSpecification is null)
        {
            throw new ArgumentNullException(nameof(testSpecification));
        }

        // The is true pattern yields true only when IsEnabled is exactly true, so false means no
        // export.
        return testSpecification.IsEnabled is true;
    }

    public bool ShouldBeExported(ITestSpecificationExecution testSpecificationExecution)
    {
        if (testSpecificationExecution is null)
        {
            throw new ArgumentNullException(nameof(testSpecificationExecution));
        }

        // An execution follows its specification, so every execution of a disabled specification
        // is skipped.
        return testSpecificationExecution.TestSpecification.IsEnabled is true;
    }

    public bool ShouldBeExported(ITestSpecificationExecutionRun testSpecificationExecutionRun)
    {
        ArgumentNullException.ThrowIfNull(testSpecificationExecutionRun);

        // Walks two levels up, from run to execution to specification, so all runs of an enabled
        // specification are exported together.
        return testSpecificationExecutionRun.TestSpecificationExecution.TestSpecification.IsEnabled is true;
    }

    public bool ShouldBeExported(ITestCase testCase)
    {
        if (testCase is null)
        {
            throw new ArgumentNullException(nameof(testCase));
        }

        return testCase.IsEnabled is true;
    }

    public bool ShouldBeExported(ITestCaseExecution testCaseExecution)
    {
        if (testCaseExecution is null)
        {
            throw new ArgumentNullException(nameof(testCaseExecution));
        }

        return testCaseExecution.TestCase.IsEnabled is true;
    }

    public bool ShouldBeExported(ITestStep testStep)
    {
        if (testStep is null)
        {
            throw new ArgumentNullException(nameof(testStep));
        }

        // Returned directly, without the is true pattern used for specifications and cases.
        return testStep.IsEnabled;
    }

    public bool ShouldBeExported(ITestStepExecution testStepExecution)
    {
        if (testStepExecution is null)
        {
            throw new ArgumentNullException(nameof(testStepExecution));
        }

        // A step execution follows the flag of its step definition.
        return testStepExecution.TestStep.IsEnabled;
    }
}
