using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;

/// <summary>
/// Metadata of a test step type with what the UI needs: icon, editing control and result window.
/// </summary>
public interface ITestStepTypeUiMetadata : ITestStepTypeMetadata, IDeepCopyable<ITestStepTypeUiMetadata>
{
    Bitmap Icon { get; }

    bool HasResultDetailsControl { get; }

    Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType, ITestStepExecution testStepExecution,
        IDetailedResultsGuidResolver resolver, Window owner, [Localizable(true)] string windowTitle);

    UserControl CreateDetailedControlForTestStepType(ITestStepType testStepType,
        IPropertyEditorProvider propertyEditorProvider);
}
