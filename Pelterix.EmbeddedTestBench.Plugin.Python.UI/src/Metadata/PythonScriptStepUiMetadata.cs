using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.StepTypes.Metadata;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Metadata;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews;
using System.ComponentModel;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Metadata;
/// <summary>
/// The UI metadata associated with the <see cref="PythonScriptStepMetadata" />.
/// </summary>
internal sealed class PythonScriptStepUiMetadata : TestStepTypeUiMetadataBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PythonScriptStepUiMetadata" /> class.
    /// </summary>
    public PythonScriptStepUiMetadata() : base(new PythonScriptStepMetadata())
    {
    }

    /// <inheritdoc />
    public override bool HasResultDetailsControl => true;

    /// <inheritdoc />
    public override PythonScriptStepUiMetadata CreateDeepCopy() => new();

    public override Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType, ITestStepExecution testStepExecution, IDetailedResultsGuidResolver resolver, Window owner, [Localizable(true)] string windowTitle)
    {
        // Every argument must be non-null; each check throws ArgumentNullException before any
        // window is created.
        ArgumentNullException.ThrowIfNull(testStepType);
        ArgumentNullException.ThrowIfNull(testStepExecution);
        ArgumentNullException.ThrowIfNull(resolver);
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(windowTitle);

        PythonDetailedResultsGuidResolver resultsResolver = new();
        // ParseExact with "B" accepts only the braced, hyphenated form of 32 hex digits, so
        // editing the literal out of that form throws FormatException at run time.
        return resultsResolver.CreateDetailedResultsWindow(Guid.ParseExact("{F44E57FA-218C-43DA-967C-7CC1804759D7}", "B"),
            PythonScriptStepDetailParent.DetailsValueDependencyProperty,
                testStepType,
                owner,
                windowTitle);
    }
}
