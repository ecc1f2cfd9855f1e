/*
 * Resolves one fixed window GUID to a details window for Python script steps. The constructor
 * parses the GUID once, and CanBeResolved compares against it. The other two methods throw
 * KeyNotFoundException for any other GUID. CreateDetailedResultsWindow builds a
 * PythonScriptStepDetailParent and binds the caller's dependency property on it to the test step
 * type. It then places that control in an 800 by 500 tool window centred on the owner.
 * GetDetailsValueDependencyProperty returns the property of PythonScriptStepDetailParent that
 * holds the details value.
 */
using System;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews;
using System.Windows;
using System.Windows.Data;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper
{
    internal sealed class PythonDetailedResultsGuidResolver : IDetailedResultsGuidResolver
    {
        private readonly Guid pythonDetailedEditorGuid;

        public PythonDetailedResultsGuidResolver()
        {
            // Format "B" requires the braced, hyphenated form, so the literal must keep its braces
            // or the constructor throws FormatException.
            this.pythonDetailedEditorGuid = Guid.ParseExact("{F44E57FA-218C-43DA-967C-7CC1804759D7}", "B");
        }

        public bool CanBeResolved(Guid windowGuid)
        {
            return this.pythonDetailedEditorGuid == windowGuid;
        }

        public Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty, ITestStepType testStepType, Window owner, [System.ComponentModel.Localizable(true)] string windowTitle)
        {
            // The GUID is checked before the null checks, so an unknown GUID throws
            // KeyNotFoundException even when other arguments are also null.
            if (!this.CanBeResolved(windowGuid))
            {
                throw new System.Collections.Generic.KeyNotFoundException(Pelterix.EmbeddedTestBench.Plugin.Python.Resources.StringLUT.ERROR_GuidCannotBeResolved);
            }

            if (resultDetailsValueDependencyProperty is null)
            {
                throw new ArgumentNullException(nameof(resultDetailsValueDependencyProperty));
            }

            if (testStepType is null)
            {
                throw new ArgumentNullException(nameof(testStepType));
            }

            if (owner is null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            if (windowTitle is null)
            {
                throw new ArgumentNullException(nameof(windowTitle));
            }

            var detailParent = new PythonScriptStepDetailParent();
            // A binding with a Source and no Path yields the testStepType object itself, and
            // OneTime sets it once without tracking later changes.
            var binding = new Binding
            {
                Source = testStepType,
                Mode = BindingMode.OneTime,
            };
            // The returned binding expression is not needed and is discarded.
            _ = BindingOperations.SetBinding(detailParent, resultDetailsValueDependencyProperty, binding);
            detailParent.HorizontalAlignment = HorizontalAlignment.Stretch;
            detailParent.VerticalAlignment = VerticalAlignment.Stretch;
            // FindResource throws if the "theme_WindowStyle" key is missing, and the "as" cast
            // leaves Style null if the resource is not a Style.
            var window = new Window
            {
                Title = windowTitle,
                Owner = owner,
                Content = detailParent,
                Width = 800,
                Height = 500,
                Style = Application.Current.FindResource("theme_WindowStyle") as Style,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            // The window is returned unshown, so the caller decides whether to call Show or
            // ShowDialog.
            return window;
        }

        public DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid)
        {
            if (!this.CanBeResolved(windowGuid))
            {
                throw new System.Collections.Generic.KeyNotFoundException(Pelterix.EmbeddedTestBench.Plugin.Python.Resources.StringLUT.ERROR_GuidCannotBeResolved);
            }

            return PythonScriptStepDetailParent.DetailsValueDependencyProperty;
        }
    }
}
