using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="WaitTestStepType"/> class.
/// </summary>
internal sealed class WaitTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{44FFD59E-DEE2-474E-8690-4A61EA74B697}", "B");

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_WaitStep_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_WaitStep_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // Yields the wait amount and its unit as two separate inputs, in that order; the duration
        // comes from combining WaitTime with TimeUnit.
        get
        {
            // Perform explicit formatting here for better readability and diffing
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(Int32),
                id: Guid.ParseExact("{2D022A70-B144-45D3-8227-941EDA4159FE}", "B"),
                name: "WaitTime",
                includeInConst: false,
                displayName: StringLUT.Step_WaitStep_Property_WaitTime_DisplayName,
                description: StringLUT.Step_WaitStep_Property_WaitTime_Description);

            // The unit is typed as the TimeUnit enum, so only its defined members describe how
            // WaitTime is read.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(Enums.Enums.TimeUnit),
                id: Guid.ParseExact("{ACA83FD9-1257-4EA1-B11C-DE7608911AA2}", "B"),
                name: "TimeUnit",
                includeInConst: false,
                displayName: StringLUT.Step_WaitStep_Property_TimeUnit_DisplayName,
                description: StringLUT.Step_WaitStep_Property_TimeUnit_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="WaitTestStepTypeMetadata"/> class.
    /// </summary>
    public WaitTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override WaitTestStepTypeMetadata CreateDeepCopy()
    {
        // No state is held, so a new instance serves as the deep copy.
        return new WaitTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="WaitTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="WaitTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override WaitTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected so the created type always has an owning step.
        if (testStep == null) throw new ArgumentNullException(nameof(testStep));
        return new WaitTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null) throw new ArgumentNullException(nameof(testStepType));
        // Exact type match, so derived wait step types are reported as incompatible.
        return testStepType.GetType() == typeof(WaitTestStepType);
    }
}
