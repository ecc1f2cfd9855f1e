using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="InfoTestStepType"/> class.
/// </summary>
internal sealed class InfoTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{CE82ACB0-1522-4C52-BFE0-ACDF1A7D8038}", "B");

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_InfoStep_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_InfoStep_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // This step type exposes no properties, so the iterator yields an empty sequence rather
        // than null.
        get { yield break; }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="InfoTestStepTypeMetadata"/> class.
    /// </summary>
    public InfoTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override InfoTestStepTypeMetadata CreateDeepCopy()
    {
        // The metadata holds no state, so a fresh instance is a complete deep copy.
        return new InfoTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="InfoTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="InfoTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override InfoTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected here so the created type never operates without an owning step.
        if (testStep == null) throw new ArgumentNullException(nameof(testStep));
        return new InfoTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null) throw new ArgumentNullException(nameof(testStepType));
        // Exact type match, not assignability, so a subclass of InfoTestStepType is not treated as
        // compatible.
        return testStepType.GetType() == typeof(InfoTestStepType);
    }
}
