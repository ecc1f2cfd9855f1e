using System;
using System.Collections.Generic;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

/// <summary>
/// Describes a test step type and creates instances of it.
/// </summary>
public interface ITestStepTypeMetadata : IDeepCopyable<ITestStepTypeMetadata>, IUniqueIdentifier,
    ILocalizableDisplayNameAndDescription, IEquatable<ITestStepTypeMetadata>
{
    IEnumerable<ITestStepPropertyMetadata> Properties { get; }

    /// <summary>
    /// Whether the step waits for the user before it finishes.
    /// </summary>
    bool IsAwaitingUserAction { get; }

    ITestStepType CreateTestStepType(ITestStep testStep);

    /// <summary>
    /// Whether the step type instance is of the described type.
    /// </summary>
    bool IsCompatible(ITestStepType testStepType);
}
