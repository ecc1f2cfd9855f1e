using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.Properties;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests;

/// <summary>
/// UI metadata that wraps the model metadata of a test step type and forwards to it; a subclass
/// adds what differs (result details window, icon).
/// </summary>
public abstract class TestStepTypeUiMetadataBase : TestStepTypeMetadataBase, ITestStepTypeUiMetadata
{
    /// <summary>
    /// The model metadata this UI metadata describes.
    /// </summary>
    protected ITestStepTypeMetadata ModelMetadata { get; }

    /// <exception cref="ArgumentNullException">If <paramref name="modelMetadata" /> is <see langword="null" />.</exception>
    protected TestStepTypeUiMetadataBase(ITestStepTypeMetadata modelMetadata)
    {
        ModelMetadata = modelMetadata ?? throw new ArgumentNullException(nameof(modelMetadata));
    }

    /// <inheritdoc />
    public override Guid ID => ModelMetadata.ID;

    /// <inheritdoc />
    [Localizable(true)]
    public override string DisplayName => ModelMetadata.DisplayName;

    /// <inheritdoc />
    [Localizable(true)]
    public override string Description => ModelMetadata.Description;

    /// <inheritdoc />
    public override IEnumerable<ITestStepPropertyMetadata> Properties => ModelMetadata.Properties;

    /// <inheritdoc />
    public override bool IsAwaitingUserAction => ModelMetadata.IsAwaitingUserAction;

    /// <inheritdoc />
    public override ITestStepType CreateTestStepType(ITestStep testStep) => ModelMetadata.CreateTestStepType(testStep);

    /// <inheritdoc />
    public override bool IsCompatible(ITestStepType testStepType) => ModelMetadata.IsCompatible(testStepType);

    /// <inheritdoc />
    public abstract override ITestStepTypeUiMetadata CreateDeepCopy();

    /// <summary>
    /// The GUID of the detailed results window, resolved by an <see cref="IDetailedResultsGuidResolver" />;
    /// <see langword="null" /> when the step type has none.
    /// </summary>
    protected virtual Guid? ResultDetailsEditorGuid => null;

    /// <inheritdoc />
    public virtual bool HasResultDetailsControl => ResultDetailsEditorGuid != null;

    /// <inheritdoc />
    public virtual Bitmap Icon => null;

    /// <inheritdoc />
    public virtual Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType,
        ITestStepExecution testStepExecution, IDetailedResultsGuidResolver resolver, Window owner,
        [Localizable(true)] string windowTitle)
    {
        ArgumentNullException.ThrowIfNull(testStepType);
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(windowTitle);
        ArgumentNullException.ThrowIfNull(resolver);

        if (ResultDetailsEditorGuid is not { } windowGuid)
        {
            throw new InvalidOperationException(ExceptionMessages.NoResultsDetailsControl);
        }

        // The same GUID selects both the dependency property and the window.
        var dependencyProperty = resolver.GetDetailsValueDependencyProperty(windowGuid);
        return resolver.CreateDetailedResultsWindow(windowGuid, dependencyProperty, testStepType, owner, windowTitle);
    }

    /// <inheritdoc />
    public virtual UserControl CreateDetailedControlForTestStepType(ITestStepType testStepType,
        IPropertyEditorProvider propertyEditorProvider)
    {
        // Only input properties are offered for editing.
        return new TestStepTypePropertyControl(propertyEditorProvider,
            Properties.Where(m => m.IsInputProperty), testStepType);
    }
}
