/*
 * Describes the step that shows file content: a fixed type ID, resource display texts, a flag that
 * the step waits for a user action, and four properties. Three of them are inputs (info text, file
 * path, image) and one is a string output. Each enumeration of Properties creates these entries
 * anew in that order. CreateTestStepType binds a new ShowFileContentTestStepType to a given
 * ITestStep, and IsCompatible accepts only that exact type. The class keeps no state, so its copy
 * is a new instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Pelterix.EmbeddedTestBench.Core.Enums;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;

/// <summary>
/// The <see cref="TestStepTypeMetadata"/> for the <see cref="ShowFileContentTestStepType"/> class.
/// </summary>
internal sealed class ShowFileContentTestStepTypeMetadata : TestStepTypeMetadataBase
{
    /// <see cref="ITestStep.ID"/>
    public override Guid ID => Guid.ParseExact("{8169a094-3027-406f-ad47-5cd60a99ffff}", "B");

    /// <see cref="ITestStepMetadata.IsAwaitingUserAction"/>
    public override bool IsAwaitingUserAction => true;

    /// <see cref="ITestStepType.DisplayName"/>
    public override string DisplayName => StringLUT.Step_ShowFileContent_DisplayName;

    /// <see cref="ITestStepType.Description"/>
    public override string Description => StringLUT.Step_ShowFileContent_Description;

    /// <see cref="ITestStepType.Properties"/>
    public override IEnumerable<ITestStepPropertyMetadata> Properties
    {
        // Yields four entries per enumeration, new objects each time; the inputs come first and
        // the single output last, and callers see exactly this order.
        get
        {
            // Perform explicit formatting here for better readability and diffing
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(string),
                id: Guid.ParseExact("{7745E0BE-5500-4CA4-B657-5C996914325B}", "B"),
                name: "InfoText",
                includeInConst: false,
                displayName: StringLUT.Step_ShowFileContent_Property_InfoText_DisplayName,
                description: StringLUT.Step_ShowFileContent_Property_InfoText_Description);

            // The path is declared only as a string input; this metadata does no checking of its
            // form or existence.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(string),
                id: Guid.ParseExact("{56b0d972-e368-47d7-878d-d39bdd807b9b}", "B"),
                name: "FilePath",
                includeInConst: false,
                displayName: StringLUT.Step_ShowFileContent_Property_FilePath_DisplayName,
                description: StringLUT.Step_ShowFileContent_Property_FilePath_Description);

            // Shares its ID and name with the image property of the selectable-value step
            // metadata, but uses display strings specific to this step.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Input,
                propertyType: typeof(Bitmap),
                id: Guid.ParseExact("{ffb7326f-d4a0-4a6f-aedb-ad17c58b09ee}", "B"),
                name: "SelectedImage",
                includeInConst: false,
                displayName: StringLUT.Step_ShowFileContent_Property_SelectedImage_DisplayName,
                description: StringLUT.Step_ShowFileContent_Property_SelectedImage_Description);

            // This is the only property in the file with direction Output, so it is the value this
            // step exposes rather than one it consumes; it is typed as a string.
            yield return new SimpleTestStepPropertyMetadata(direction: Enums.Enums.StepPropertyDirection.Output,
                propertyType: typeof(string),
                id: Guid.ParseExact("{7745E0BE-5500-4CA4-B657-5C996914325B}", "B"),
                name: "FileContent",
                includeInConst: false,
                displayName: StringLUT.Step_ShowFileContent_Property_FileContent_DisplayName,
                description: StringLUT.Step_ShowFileContent_Property_FileContent_Description);
        }
    }

    /// <summary>
    /// Creates a new instance of the <see cref="ShowFileContentTestStepTypeMetadata"/> class.
    /// </summary>
    public ShowFileContentTestStepTypeMetadata()
    {
    }

    /// <see cref="TestStepTypeMetadataBase.CreateDeepCopy{TType}"/>
    public override ShowFileContentTestStepTypeMetadata CreateDeepCopy()
    {
        // With no fields to copy, a new instance is a full deep copy.
        return new ShowFileContentTestStepTypeMetadata();
    }

    /// <summary>
    /// Creates a strongly-typed <see cref="ShowFileContentTestStepType"/> instance.
    /// </summary>
    /// <param name="testStep">The <see cref="ITestStep"/> instance this <see cref="ShowFileContentTestStepType"/> should operate in.</param>
    [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
    public override ShowFileContentTestStepType CreateTestStepType(ITestStep testStep)
    {
        // A null step throws before any step type is created.
        ArgumentNullException.ThrowIfNull(testStep);
        // Each call builds a separate step type for the given step; this metadata keeps no link to
        // it.
        return new ShowFileContentTestStepType(testStep);
    }

    /// <see cref="ITestStepMetadata.IsCompatible"/>
    public override bool IsCompatible(ITestStepType testStepType)
    {
        // A null argument throws instead of counting as incompatible.
        ArgumentNullException.ThrowIfNull(testStepType);
        // Runtime types are compared exactly, so derived types and all other step types return
        // false.
        return testStepType.GetType() == typeof(ShowFileContentTestStepType);
    }
}
