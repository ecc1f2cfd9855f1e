using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="RequestValuesTestStepType"/> class.
/// </summary>
internal sealed class RequestValuesTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{0ADF1707-5F8A-4174-8703-3F453897C252}", "B");

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_RequestableValues_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_RequestableValues_Description;

    /// <see cref="ITestStepMetadata.IsAwaitingUserAction"/>
    public override bool IsAwaitingUserAction => true;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // Each enumeration yields a new metadata object; the fixed GUID, not the instance,
        // identifies the property and must stay unchanged for existing sequences.
        get
        {
            // Perform explicit formatting here for better readability and diffing
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(ObservableCollection<IRequestableValue>),
                id: Guid.ParseExact("{31B3E849-8FA8-4F35-85B6-B7F1258336CF}", "B"),
                name: "RequestableValues",
                includeInConst: false,
                displayName: StringLUT.Step_RequestableValues_Property_RequestableValues_DisplayName,
                description: StringLUT.Step_RequestableValues_Property_RequestableValues_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="RequestValuesTestStepTypeMetadata"/> class.
    /// </summary>
    public RequestValuesTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override RequestValuesTestStepTypeMetadata CreateDeepCopy()
    {
        // The metadata has no state, so constructing a new instance is a complete deep copy.
        return new RequestValuesTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="RequestValuesTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="RequestValuesTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override RequestValuesTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected so the created type always has an owning step.
        if (testStep == null) throw new ArgumentNullException(nameof(testStep));
        return new RequestValuesTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        if (testStepType == null) throw new ArgumentNullException(nameof(testStepType));
        // Exact runtime type comparison; a subclass of RequestValuesTestStepType is not
        // compatible.
        return testStepType.GetType() == typeof(RequestValuesTestStepType);
    }
}
