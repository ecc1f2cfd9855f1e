/*
 * Combines several export deciders into one that says yes only when all of its inner deciders say
 * yes. Each ShouldBeExported overload first rejects a null argument and then asks the inner
 * deciders in order, stopping at the first that refuses. ExportHardware and ExportKeys are
 * combined the same way. The export type is not taken from the inner deciders; it is whatever the
 * caller passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Export;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Cases;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Specifications;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Export.Decider
{
  internal sealed class MultipleExportDecider : IExportElementDecider
  {
    /// <summary>
    /// Copied from the constructor's array, so changes to that array afterwards do not affect this
    /// decider.
    /// </summary>
    private readonly List<IExportElementDecider> deciders;

    public Pelterix.EmbeddedTestBench.Core.Enums.Enums.ExportType CurrentExportType { get; private set; }

    /// <summary>
    /// With no inner deciders, All returns true, so this and every other check would allow
    /// everything.
    /// </summary>
    public bool ExportHardware => deciders.All(decider => decider.ExportHardware);

    public bool ExportKeys => deciders.All(decider => decider.ExportKeys);

    /// <summary>
    /// Passing no deciders gives an empty params array, which leads to a decider that exports
    /// everything.
    /// </summary>
    public MultipleExportDecider(Enums.Enums.ExportType currentExportType, params IExportElementDecider[] deciderCollection)
    {
      deciders = new List<IExportElementDecider>(deciderCollection);
      CurrentExportType = currentExportType;
    }

    public bool ShouldBeExported(ITestExecutable testExecutable)
    {
      if (testExecutable == null)
      {
        throw new ArgumentNullException("testExecutable");
      }
      // All short-circuits, so once one decider refuses, the deciders after it are not called for
      // this element.
      return deciders.All(decider => decider.ShouldBeExported(testExecutable));
    }

    public bool ShouldBeExported(ITestSpecification testSpecification)
    {
      if (testSpecification == null)
      {
        throw new ArgumentNullException("testSpecification");
      }
      return deciders.All(decider => decider.ShouldBeExported(testSpecification));
    }

    public bool ShouldBeExported(ITestSpecificationExecution testSpecificationExecution)
    {
      if (testSpecificationExecution == null)
      {
        throw new ArgumentNullException("testSpecificationExecution");
      }
      return deciders.All(decider => decider.ShouldBeExported(testSpecificationExecution));
    }

    public bool ShouldBeExported(ITestSpecificationExecutionRun testSpecificationExecutionRun)
    {
      // Same null check as the other overloads, written with the ThrowIfNull helper; the exception
      // is the same.
      ArgumentNullException.ThrowIfNull(testSpecificationExecutionRun, "testSpecificationExecutionRun");
      return deciders.All(decider => decider.ShouldBeExported(testSpecificationExecutionRun));
    }

    public bool ShouldBeExported(ITestCase testCase)
    {
      if (testCase == null)
      {
        throw new ArgumentNullException("testCase");
      }
      return deciders.All(decider => decider.ShouldBeExported(testCase));
    }

    public bool ShouldBeExported(ITestCaseExecution testCaseExecution)
    {
      if (testCaseExecution == null)
      {
        throw new ArgumentNullException("testCaseExecution");
      }
      return deciders.All(decider => decider.ShouldBeExported(testCaseExecution));
    }

    public bool ShouldBeExported(ITestStep testStep)
    {
      if (testStep == null)
      {
        throw new ArgumentNullException("testStep");
      }
      return deciders.All(decider => decider.ShouldBeExported(testStep));
    }

    public bool ShouldBeExported(ITestStepExecution testStepExecution)
    {
      if (testStepExecution == null)
      {
        throw new ArgumentNullException("testStepExecution");
      }
      return deciders.All(decider => decider.ShouldBeExported(testStepExecution));
    }
  }
}
