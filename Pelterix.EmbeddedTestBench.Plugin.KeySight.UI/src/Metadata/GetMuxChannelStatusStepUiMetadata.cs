using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Steps;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.UI.Tests;
using System;
using System.ComponentModel;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI.Metadata
{
    /// <summary>
    /// UI metadata for the <see cref="Model.StepTypes.GetMuxChannelStatusStep"/>.
    /// </summary>
    internal sealed class GetMuxChannelStatusStepUiMetadata : TestStepTypeUiMetadataBase
    {
        /// <inheritdoc/>
        public override bool HasResultDetailsControl => true;

        public GetMuxChannelStatusStepUiMetadata()
            : base(new Model.StepTypes.Metadata.GetMuxChannelStatusStepMetadata())
        { }

        /// <inheritdoc/>
        public override GetMuxChannelStatusStepUiMetadata CreateDeepCopy() => new GetMuxChannelStatusStepUiMetadata();

        /// <inheritdoc/>
        public override Window CreateWindowForTestStepTypeDetailResults(ITestStepType testStepType, ITestStepExecution testStepExecution,
            Core.Interfaces.UI.Tests.IDetailedResultsGuidResolver resolver, Window owner, [Localizable(true)] string windowTitle)
        {
            // All five arguments are required. Any null throws before a window is built.
            if (testStepType is null)
                throw new ArgumentNullException(nameof(testStepType));

            if (testStepExecution is null)
                throw new ArgumentNullException(nameof(testStepExecution));

            if (resolver is null)
                throw new ArgumentNullException(nameof(resolver));

            if (owner is null)
                throw new ArgumentNullException(nameof(owner));

            if (windowTitle is null)
                throw new ArgumentNullException(nameof(windowTitle));

            var windowCreator = new Controls.Helper.MuxDetailedResultsGuidResolver();
            // The fixed GUID and the detail control's dependency property choose the
            // channel-status view. A new resolver builds the window, and the window is parented to
            // owner.
            return windowCreator.CreateDetailedResultsWindow(new Guid("{23E4C31F-E93C-40DB-BC93-838FF8D8406B}"), Controls.DetailViews.MuxChannelStatusStepDetailedControl.DetailsValueDependencyProperty,
                testStepType, owner, windowTitle);
        }
    }
}
