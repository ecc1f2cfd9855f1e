/*
 * Lets the host open a results window for the one result editor GUID of the sample plugin.
 * CanBeResolved gates both other members, and each of them throws KeyNotFoundException for any
 * other GUID. CreateDetailedResultsWindow binds the executed step once to the dependency property
 * passed in and wraps the editor in a themed tool window centred on its owner.
 */
using System.Windows;
using System.Windows.Data;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Controls.DetailViews;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Helper;

/// <summary>
/// Resolves the one results window of the sample plugin, the <see cref="StringResultEditor" />
/// (<see cref="SamplePluginEditorGuids.SimpleStringResultEditor" />).
/// </summary>
internal sealed class SamplePluginDetailedResultsGuidResolver : IDetailedResultsGuidResolver
{
    /// <summary>
    /// Parsed once with format "B", so the constant must be written in braces with hyphens. A
    /// malformed constant throws as soon as the resolver is created.
    /// </summary>
    private readonly Guid stringResultEditorGuid = Guid.ParseExact(SamplePluginEditorGuids.SimpleStringResultEditor, "B");

    public bool CanBeResolved(Guid windowGuid) => stringResultEditorGuid == windowGuid;

    public Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty, ITestStepType testStepType, Window owner,
        [System.ComponentModel.Localizable(true)] string windowTitle)
    {
        // The GUID is checked before the arguments, so an unknown GUID throws KeyNotFoundException
        // even when other arguments are also null.
        if (!CanBeResolved(windowGuid))
        {
            throw new KeyNotFoundException(StringLUT.ERROR_GuidCannotBeResolved);
        }

        ArgumentNullException.ThrowIfNull(resultDetailsValueDependencyProperty);
        ArgumentNullException.ThrowIfNull(testStepType);
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(windowTitle);

        // The editor shows the executed step (DoSampleWithDetailStep) it is bound to.
        var editor = new StringResultEditor();
        // With a OneTime binding the editor receives the step object when the window is created
        // and does not follow later changes of the source.
        BindingOperations.SetBinding(editor, resultDetailsValueDependencyProperty, new Binding { Source = testStepType, Mode = BindingMode.OneTime });

        // FindResource throws when the application has no "theme_WindowStyle" resource. A resource
        // of another type gives a null Style through the as cast.
        return new Window
        {
            Title = windowTitle,
            Owner = owner,
            Content = editor,
            Width = 400,
            Height = 200,
            Style = Application.Current.FindResource("theme_WindowStyle") as Style,
            WindowStyle = WindowStyle.ToolWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
    }

    public DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid)
        => CanBeResolved(windowGuid) ? StringResultEditor.DetailsValueDependencyProperty : throw new KeyNotFoundException(StringLUT.ERROR_GuidCannotBeResolved);
}
