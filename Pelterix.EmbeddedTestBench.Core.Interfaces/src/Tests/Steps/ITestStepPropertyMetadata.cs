using System;
using System.ComponentModel;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;

/// <summary>
/// Describes one property of a test step type that is shown or edited.
/// </summary>
public interface ITestStepPropertyMetadata : IDeepCopyable<ITestStepPropertyMetadata>
{
    Type Type { get; }

    /// <summary>
    /// Guid.Empty selects the default editor.
    /// </summary>
    Guid EditorGuid { get; }

    /// <summary>
    /// The name of the property on the step type.
    /// </summary>
    string Name { get; }

    bool IsInputProperty { get; }
    bool IsOutputProperty { get; }
    bool HasDeferredValue { get; }

    [Localizable(true)]
    string DisplayName { get; }

    [Localizable(true)]
    string Description { get; }
}
