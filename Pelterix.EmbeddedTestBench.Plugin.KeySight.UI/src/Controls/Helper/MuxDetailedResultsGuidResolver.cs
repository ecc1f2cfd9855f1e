/*
 * Answers detail-window requests for a single window ID by building a tool window around
 * MuxChannelStatusStepDetailedControl, with the test step as its data. CanBeResolved is the only
 * gate: CreateDetailedResultsWindow and GetDetailsValueDependencyProperty both throw
 * KeyNotFoundException for any other ID before doing anything else.
 * GetDetailsValueDependencyProperty returns the control's DetailsValue property, which is the
 * property the window's content displays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Controls.DetailViews;
using Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Controls.Helper
{
    /// <summary>
    /// Resolves exactly one detail window ID, the channel status view of the
    /// <see cref="Model.StepTypes.GetMuxChannelStatusStep"/>. Every other ID is rejected.
    /// </summary>
    internal sealed class MuxDetailedResultsGuidResolver : IDetailedResultsGuidResolver
    {
        private readonly Guid muxChannelStatusDetailedEditorGuid;

        public MuxDetailedResultsGuidResolver()
        {
            // The ID is parsed once per instance; the "B" format requires the braced form, so a
            // malformed literal would throw here in the constructor.
            muxChannelStatusDetailedEditorGuid = Guid.ParseExact("{23E4C31F-E93C-40DB-BC93-838FF8D8406B}", "B");
        }

        /// <inheritdoc/>
        public bool CanBeResolved(Guid windowGuid)
        {
            return muxChannelStatusDetailedEditorGuid == windowGuid;
        }

        /// <inheritdoc/>
        public Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty, ITestStepType testStepType, Window owner, [Localizable(true)] string windowTitle)
        {
            // The ID is checked before the arguments, so an unknown ID reports
            // KeyNotFoundException even when the other arguments are null.
            if (!CanBeResolved(windowGuid))
            {
                throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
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

            // The binding targets whichever property the caller passes in; the step appears in the
            // view only when that is the control's DetailsValue property.
            var channelStatusControl = new MuxChannelStatusStepDetailedControl();
            // OneTime: the view shows the channel states the step recorded when the window opens.
            var binding = new Binding
            {
                Source = testStepType,
                Mode = BindingMode.OneTime,
            };
            // The returned binding expression is not needed.
            _ = BindingOperations.SetBinding(channelStatusControl, resultDetailsValueDependencyProperty, binding);

            // FindResource throws when the key is missing from the application resources, and the
            // as cast yields null when the resource is not a Style.
            var window = new Window
            {
                Title = windowTitle,
                Owner = owner,
                Content = channelStatusControl,
                Width = 500,
                Height = 500,
                Style = Application.Current.FindResource("theme_WindowStyle") as Style,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            // The window is returned without being shown; the caller decides when to show it.
            return window;
        }

        /// <inheritdoc/>
        public DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid)
        {
            if (!CanBeResolved(windowGuid))
            {
                throw new KeyNotFoundException(ExceptionMessages.GuidCannotBeResolved);
            }

            return MuxChannelStatusStepDetailedControl.DetailsValueDependencyProperty;
        }
    }
}
