using System;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Attributes.Tests;



/// <summary>
/// Interface for a <see cref="TestStepCategoryAttribute"/>. Do not implement! Use <see cref="TestStepCategoryAttribute"/> instead.
/// </summary>
public interface ITestStepTypeAttribute : IUniqueIdentifier, ILocalizableViaResourceManager, IWithIcon
{
    #region Properties

    /// <summary>
    /// Specifies whether the step awaits user action before it finishes
    /// or just simply performs an action.
    /// </summary>
    public bool AwaitsUserAction { get; }

    /// <summary>
    /// Return Guid of Editor to be used in TestStepDetails if there exists a custom editor for Test Result Details
    /// </summary>
    public Guid? ResultDetailsEditorGuid { get; }

    #endregion
}
