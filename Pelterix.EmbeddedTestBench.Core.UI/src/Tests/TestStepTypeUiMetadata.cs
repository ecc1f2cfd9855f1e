using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Attributes.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Common.Localizable;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.Properties;

namespace Pelterix.EmbeddedTestBench.Core.UI.Tests;

/// <summary>
///     A class that holds and contains additional wrapers for <see cref="ITestStepType" />.
///     Is needed in the UI and should only be used by UI elements.
/// </summary>
/// <inheritdoc cref="TestStepTypeMetadata" />
/// <inheritdoc cref="ITestStepTypeUiMetadata" />
public sealed class TestStepTypeUiMetadata : TestStepTypeMetadata, ITestStepTypeUiMetadata
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="TestStepTypeUiMetadata" /> class.
    /// </summary>
    /// <param name="testStepType">
    ///     A <see cref="Type" /> instance, implementing <see cref="ITestStepType" />. Cannot be <see langword="null" />.
    /// </param>
    public TestStepTypeUiMetadata(Type testStepType) : base(testStepType)
    {
        // The cast assumes the step type attribute implements IWithIcon; if it does not,
        // construction fails with InvalidCastException. The icon is read once here and kept for
        // the life of the instance.
        Icon = ((IWithIcon)TestStepTypeAttribute).RetrieveIcon();
    }

    /// <inheritdoc />
    public override ITestStepTypeMetadata CreateDeepCopy()
    {
        // The copy is rebuilt from the step type, so the attribute and icon are retrieved again
        // rather than shared with this instance.
        return new TestStepTypeUiMetadata(TestStepType);
    }

    /// <summary>
    /// Explicit implementation so the copy can be obtained as ITestStepTypeUiMetadata while the
    /// public override keeps the base return type; both paths build the same fresh instance.
    /// </summary>
    ITestStepTypeUiMetadata IDeepCopyable<ITestStepTypeUiMetadata>.CreateDeepCopy()
    {
        return new TestStepTypeUiMetadata(TestStepType);
    }

    /// <summary>
    ///     Creates a <see cref="UserControl" /> with an <see cref="ITestStepType" /> containing
    ///     type information
    /// </summary>
    /// <param name="testStepType">A <see cref="ITestStepType" /> instance</param>
    /// <param name="propertyEditorProvider">A <see cref="IPropertyEditorProvider" /> instance.</param>
    /// <returns>A <see cref="UserControl" /> object.</returns>
    /// <exception cref="ArgumentNullException">
    ///     If <paramref name="testStepType" /> or <paramref name="propertyEditorProvider" />
    ///     is <see langword="null" />.
    /// </exception>
    public UserControl CreateDetailedControlForTestStepType(ITestStepType testStepType,
        IPropertyEditorProvider propertyEditorProvider)
    {
        // Only input properties are offered for editing; no null checks are made here, so any null
        // handling documented above rests on TestStepTypePropertyControl.
        return new TestStepTypePropertyControl(propertyEditorProvider,
            Properties.Where(m => m.IsInputProperty), testStepType);
    }

    /// <summary>
    ///     Creates a <see cref="Window" /> that can be used to display the results. May not return null.
    /// </summary>
    /// <param name="testStepType">A <see cref="ITestStepType" /> instance. Must not be <see langword="null"/>.</param>
    /// <param name="testStepExecution">A <see cref="ITestStepExecution" />. Cannot be <see langword="null" />.</param>
    /// <param name="resolver">A <see cref="IDetailedResultsGuidResolver"/> instance. Cannot be <see langword="null"/>.</param>
    /// <param name="owner">A <see cref="Window"/> to use as the owner for the detailed results Window. Cannot be <see langword="null"/>.</param>
    /// <param name="windowTitle">A <see cref="string"/> containing text for the window title. Cannot be <see langword="null"/>.</param>
    /// <exception cref="ArgumentNullException">If any parameter is <see langword="null"/>.</exception>
    /// <exception cref="InvalidOperationException">If the <see cref="HasResultDetailsControl"/> returns `false`</exception>
    public Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType, ITestStepExecution testStepExecution, IDetailedResultsGuidResolver resolver, 
        Window owner, [Localizable(true)] string windowTitle)
    {
        // Arguments are checked one by one in this order, so when several are null the first one
        // listed here is the one reported.
        ArgumentNullException.ThrowIfNull(testStepType);
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(windowTitle);
        ArgumentNullException.ThrowIfNull(resolver);
        ArgumentNullException.ThrowIfNull(testStepExecution);
        
        // Checked after the null checks, so a null argument reports ArgumentNullException even for
        // a step type with no details window.
        if(!HasResultDetailsControl)
            throw new InvalidOperationException(ExceptionMessages.NoResultsDetailsControl);
        
        // The null-forgiving access is sound only because HasResultDetailsControl was checked
        // above; both read the same attribute Guid, so removing that check lets a missing Guid
        // reach .Value and throw InvalidOperationException without the localized message.
        var dependencyProperty = resolver.GetDetailsValueDependencyProperty(TestStepTypeAttribute.ResultDetailsEditorGuid!.Value);
        // The same Guid selects both the dependency property and the window, so they always refer
        // to one details editor.
        return resolver.CreateDetailedResultsWindow(TestStepTypeAttribute.ResultDetailsEditorGuid.Value, dependencyProperty, testStepType, owner, windowTitle);
    }

    /// <summary>
    ///     Gets a value indicating whether this instance has a result details control; otherwise, false.
    /// </summary>
    /// <value><c>true</c> if this instance has result details control; otherwise, <c>false</c>.</value>
    public bool HasResultDetailsControl => TestStepTypeAttribute.ResultDetailsEditorGuid != null;

    /// <summary>
    ///     Gets the icon of the test step type.
    /// </summary>
    /// <value>
    ///     A <see cref="Bitmap"/> if the icon exists; otherwise <see langword="null"/>.
    /// </value>
    public Bitmap Icon { get; }
}
