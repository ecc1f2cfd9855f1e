/*
 * Supplies the UI description of the checkbox selection step. The base class forwards identity,
 * properties and step creation to the model metadata created in the constructor. This class adds a
 * details window that lists the step's checkable values together with its description and image.
 */
using System.ComponentModel;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types.Metadata;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.SelectableValues;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests.Metadata;

/// <summary>
/// The UI metadata of the core step that lets the tester tick values; found by <c>CoreTestStepTypeUiProvider</c> by its
/// name.
/// </summary>
internal sealed class SelectableValueCheckboxTestStepTypeUiMetadata : TestStepTypeUiMetadataBase
{
    /// <summary>
    /// Each instance, including the one returned by CreateDeepCopy, creates its own model metadata.
    /// </summary>
    public SelectableValueCheckboxTestStepTypeUiMetadata()
        : base(new SelectableValueCheckboxTestStepTypeMetadata())
    {
    }

    /// <inheritdoc />
    public override SelectableValueCheckboxTestStepTypeUiMetadata CreateDeepCopy() => new();

    /// <inheritdoc />
    public override bool HasResultDetailsControl => true;

    /// <summary>
    /// Shows the values and which ones the tester ticked.
    /// </summary>
    public override Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType,
        ITestStepExecution testStepExecution, IDetailedResultsGuidResolver resolver, Window owner,
        [Localizable(true)] string windowTitle)
    {
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(windowTitle);

        // A null step type also fails this type test, so it throws InvalidOperationException
        // rather than ArgumentNullException. Unlike the base implementation, no resolver is
        // consulted here.
        if (testStepType is not SelectableValueCheckboxTestStepType step)
        {
            throw new InvalidOperationException(ExceptionMessages.TestStepTypeInvalidInCurrentContext);
        }

        return new CheckableValuesDetailedResultsWindow(step.CheckableValues, step.StepDescription, step.SelectedImage, owner, windowTitle);
    }
}
