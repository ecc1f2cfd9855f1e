/*
 * Defines the checkbox variant of the selectable-value step: a fixed type ID, resource display
 * texts, a flag saying the step waits for a user action, and three input properties. Each
 * enumeration of Properties builds the description text, image and value collection entries anew
 * and in that order. CreateTestStepType wraps a given ITestStep in a new
 * SelectableValueCheckboxTestStepType. IsCompatible matches only that exact runtime type. With no
 * instance state, a deep copy is a plain new instance.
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
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="SelectableValueCheckboxTestStepType"/> class.
/// </summary>
internal sealed class SelectableValueCheckboxTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{724fa671-2b50-4129-b374-f49063bdf791}", "B");

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_InteractiveCheckbox_DisplayName;

    /// <see cref="ITestStepMetadata.IsAwaitingUserAction"/>
    public override bool IsAwaitingUserAction => true;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_InteractiveCheckbox_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // Because this is an iterator, each foreach over Properties creates new metadata objects;
        // consumers that cache or compare them should key on ID or name, not on the reference.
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

            // The image property shares its ID and name with the button, radio-button and
            // file-content step metadata.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(Bitmap),
                id: Guid.ParseExact("{ffb7326f-d4a0-4a6f-aedb-ad17c58b09ee}", "B"),
                name: "SelectedImage",
                includeInConst: false,
                displayName: StringLUT.Step_InteractiveCheckbox_Property_SelectedImage_DisplayName,
                description: StringLUT.Step_InteractiveCheckbox_Property_SelectedImage_Description);

            // Unlike the button and radio-button variants, the collection here is named
            // CheckableValues and has its own ID, while the display name and description strings
            // are the same as theirs.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(ObservableCollection<ISelectableValue>),
                id: Guid.ParseExact("{ebd418cb-dac7-4a61-8061-5013b6e0fbec}", "B"),
                name: "CheckableValues",
                includeInConst: false,
                displayName: StringLUT.Step_InteractiveCheckbox_Property_CheckableValues_DisplayName,
                description: StringLUT.Step_InteractiveCheckbox_Property_CheckableValues_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="SelectableValueCheckboxTestStepTypeMetadata"/> class.
    /// </summary>
    public SelectableValueCheckboxTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override SelectableValueCheckboxTestStepTypeMetadata CreateDeepCopy()
    {
        // No state exists to duplicate, so returning a new instance satisfies the deep-copy
        // contract.
        return new SelectableValueCheckboxTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="SelectableValueCheckboxTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="SelectableValueCheckboxTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override SelectableValueCheckboxTestStepType CreateTestStepType(ITestStep testStep)
    {
        // Fails fast on a null step instead of building a step type with no owner.
        ArgumentNullException.ThrowIfNull(testStep);
        // Each call creates a separate step type instance for the given step.
        return new SelectableValueCheckboxTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        // Null throws instead of being treated as incompatible.
        ArgumentNullException.ThrowIfNull(testStepType);
        // Exact type equality: derived types and the other selectable-value step types both return
        // false.
        return testStepType.GetType() == typeof(SelectableValueCheckboxTestStepType);
    }
}
