/*
 * Describes the button-based selectable-value step: its fixed type ID, display texts, that it
 * waits for a user action, and its three input properties. Properties is an iterator, so every
 * enumeration builds new SimpleTestStepPropertyMetadata objects in a fixed order: description
 * text, image, then the value collection. CreateTestStepType binds a new
 * SelectableValueButtonTestStepType to a given ITestStep, and IsCompatible accepts only that exact
 * type. The class holds no instance state, so a copy is just a new instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="SelectableValueButtonTestStepType"/> class.
/// </summary>
internal sealed class SelectableValueButtonTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{804a3f99-969f-4e8a-8cd9-1d53c2e85d4b}", "B");

    /// <see cref="ITestStepMetadata.IsAwaitingUserAction"/>
    public override bool IsAwaitingUserAction => true;

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_SelectableButton_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_SelectableButton_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // The getter body runs again on every enumeration, so callers get new metadata objects
        // each time and should not rely on reference equality; the yield order is the order
        // callers see.
        get
        {
            // Perform explicit formatting here for better readability and diffing
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(string),
                id: Guid.ParseExact("{7745E0BE-5500-4CA4-B657-5C996914325B}", "B"),
                name: "StepDescription",
                includeInConst: false,
                displayName: StringLUT.Step_InteractiveCheckbox_Property_StepDescription_DisplayName,
                description: StringLUT.Step_InteractiveCheckbox_Property_StepDescription_Description);

            // The Bitmap input uses the same ID and name as the image property in the checkbox,
            // radio-button and file-content step metadata.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(Bitmap),
                id: Guid.ParseExact("{ffb7326f-d4a0-4a6f-aedb-ad17c58b09ee}", "B"),
                name: "SelectedImage",
                includeInConst: false,
                displayName: StringLUT.Step_InteractiveCheckbox_Property_SelectedImage_DisplayName,
                description: StringLUT.Step_InteractiveCheckbox_Property_SelectedImage_Description);

            // The value collection is keyed by the name SelectableValues and has its own ID, but
            // its display name and description come from the checkbox resource strings.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(ObservableCollection<ISelectableValue>),
                id: Guid.ParseExact("{629e9413-2df8-4b73-aec6-d59332fcf97d}", "B"),
                name: "SelectableValues",
                includeInConst: false,
                displayName: StringLUT.Step_InteractiveCheckbox_Property_CheckableValues_DisplayName,
                description: StringLUT.Step_InteractiveCheckbox_Property_CheckableValues_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SelectableValueButtonTestStepTypeMetadata"/> class.
    /// </summary>
    public SelectableValueButtonTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override SelectableValueButtonTestStepTypeMetadata CreateDeepCopy()
    {
        // There are no fields to carry over, so a fresh instance is equivalent to the original.
        return new SelectableValueButtonTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="SelectableValueButtonTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="SelectableValueButtonTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override SelectableValueButtonTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step is rejected before any step type is built.
        ArgumentNullException.ThrowIfNull(testStep);
        // The new step type receives the step it operates in; this metadata keeps no reference to
        // it.
        return new SelectableValueButtonTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        // A null argument throws rather than returning false.
        ArgumentNullException.ThrowIfNull(testStepType);
        // Runtime types are compared exactly, so a type derived from
        // SelectableValueButtonTestStepType, or any other selectable-value step type, yields
        // false.
        return testStepType.GetType() == typeof(SelectableValueButtonTestStepType);
    }
}
