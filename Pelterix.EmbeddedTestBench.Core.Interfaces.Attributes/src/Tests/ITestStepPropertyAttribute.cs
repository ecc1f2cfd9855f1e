using System;

using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

using Pelterix.EmbeddedTestBench.Core.Enums.Enums;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;



/// <summary>
/// Interface for a <see cref="TestStepPropertyAttributeAttribute"/>. Do not implement! Use <see cref="TestStepPropertyAttributeAttribute"/> instead.
/// </summary>
public interface ITestStepPropertyAttribute : IUniqueIdentifier, ILocalizableViaResourceManager
{
    #region Properties

    /// <summary>
    /// Specifies that the test step role
    /// defined by this attribute is "consumed" by the test step or
    /// "provided" by the test step.
    /// </summary>
    public StepPropertyDirection Direction { get; }

    /// <summary>
    /// Specifies whether the property attribute designates a property with
    /// a deferred initial value.
    /// </summary>
    public bool HasDeferredValue { get; }

    /// <summary>
    /// Return Guid of Editor to be used for properties with a custom editor, tagget with this attribute.
    /// If this returns Guid.Empty the default editor will be loaded.
    /// </summary>
    public Guid EditorGuid { get; }

    #endregion
}
