using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="OpenHardwareConnectionTestStepType"/> class.
/// </summary>
internal sealed class OpenHardwareConnectionTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{F61281CF-06A8-4DB1-9475-4AFBD9C20FC3}", "B");

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_OpenHardwareConnection_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_OpenHardwareConnection_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // A new property metadata object is built on every enumeration, so callers comparing
        // instances by reference will not see the same object twice; the GUID is what stays
        // stable.
        get
        {
            // Perform explicit formatting here for better readability and diffing
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(ObservableHardwareList),
                id: Guid.ParseExact("{229F24AC-D6EA-4F0C-ABBE-02C0508A9BD4}", "B"),
                name: "HardwareList",
                includeInConst: false,
                displayName: StringLUT.Step_Open_Close_HardwareConnection_Property_Hardware_DisplayName,
                description: StringLUT.Step_Open_Close_HardwareConnection_Property_Hardware_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="OpenHardwareConnectionTestStepTypeMetadata"/> class.
    /// </summary>
    public OpenHardwareConnectionTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override OpenHardwareConnectionTestStepTypeMetadata CreateDeepCopy()
    {
        // The metadata carries no state of its own, so a new instance is a full deep copy.
        return new OpenHardwareConnectionTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="OpenHardwareConnectionTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="OpenHardwareConnectionTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override OpenHardwareConnectionTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected so the created type always has an owning step.
        if (testStep == null) throw new ArgumentNullException(nameof(testStep));
        return new OpenHardwareConnectionTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null) throw new ArgumentNullException(nameof(testStepType));
        // Compares the exact runtime type, so subclasses of OpenHardwareConnectionTestStepType do
        // not match.
        return testStepType.GetType() == typeof(OpenHardwareConnectionTestStepType);
    }
}
