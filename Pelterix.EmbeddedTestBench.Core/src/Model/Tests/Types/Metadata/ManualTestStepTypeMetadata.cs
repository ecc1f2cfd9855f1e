using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="ManualTestStepType"/> class.
/// </summary>
internal sealed class ManualTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{7604B958-6B0D-40C6-8C34-D9A3E387259F}", "B");

    /// <see cref="ITestStepMetadata.IsAwaitingUserAction"/>
    public override bool IsAwaitingUserAction => true;

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.ManualStep_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.ManualStep_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // No properties are exposed, so the iterator yields an empty sequence rather than null.
        get { yield break; }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ManualTestStepTypeMetadata"/> class.
    /// </summary>
    public ManualTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override ManualTestStepTypeMetadata CreateDeepCopy()
    {
        // The metadata holds no state, so a fresh instance is a complete deep copy.
        return new ManualTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="ManualTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="ManualTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override ManualTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected so the created type always has an owning step.
        if (testStep == null) throw new ArgumentNullException(nameof(testStep));
        return new ManualTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null) throw new ArgumentNullException(nameof(testStepType));
        // Exact type match, so derived types of ManualTestStepType are reported as incompatible.
        return testStepType.GetType() == typeof(ManualTestStepType);
    }
}
