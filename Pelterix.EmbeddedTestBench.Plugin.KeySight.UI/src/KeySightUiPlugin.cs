using System;

namespace Pelterix.EmbeddedTestBench.Plugin.KeySight.UI
{
    /// <summary>
    /// UI plug-in providing hardware commands of Keysight.
    /// </summary>
    public sealed class KeySightUiPlugin : Core.UI.UiPluginBase
    {
        /// <summary>
        /// Fixed ID returned by Identifier. It must stay the same across builds and runs, or this
        /// becomes a different plug-in to anything that looks it up by ID.
        /// </summary>
        private readonly Guid identifier = new Guid("{972852d6-b37a-42b6-910d-a53e1cb476b8}");

        private bool disposed;

        private readonly KeySightPlugin basePlugin;

        /// <inheritdoc/>
        public override string DisplayName => basePlugin.DisplayName;

        /// <inheritdoc/>
        public override string Vendor => basePlugin.Vendor;

        /// <inheritdoc/>
        public override Version Version { get; }

        /// <inheritdoc/>
        public override System.Drawing.Bitmap Icon { get; }

        /// <summary>
        /// Gets a the unique ID of this plug-in.
        /// </summary>
        /// <value>The unique ID.</value>
        public override Guid Identifier => identifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeySightUiPlugin"/> class.
        /// </summary>
        public KeySightUiPlugin()
        {
            // The model plug-in supplies DisplayName and Vendor. This class owns it and disposes
            // it.
            basePlugin = new KeySightPlugin();
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The version comes from this UI assembly, not from the model plug-in.
            Version = assembly.GetName().Version;
            Icon = Resources.ImageLUT.PluginLogo;
        }


        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs on every call. The flag below guards only this class's own
            // resources.
            base.Dispose(disposing);

            if (disposed)
                return;

            if (disposing)
            {
                // The icon and the model plug-in are released only on explicit disposal, not from
                // a finalizer.
                Icon.Dispose();
                basePlugin.Dispose();
            }

            // Set after release, so a second call does not dispose them twice.
            disposed = true;
        }

        /// <summary>
        /// Gets the <see cref="Core.Interfaces.Hardwares.Types.IHardwareTypeProvider"/> instance to be used by the provided plug-in.
        /// </summary>
        /// <returns>A <see cref="Core.Interfaces.Hardwares.Types.IHardwareTypeProvider"/> instance.</returns>
        public override Core.Interfaces.Hardwares.Types.IHardwareTypeProvider GetHardwareTypeProvider()
        {
            // Each call returns a new provider instance.
            return new Metadata.KeySightHardwareTypeUiProvider();
        }

        /// <summary>
        /// Gets the <see cref="Core.Interfaces.UI.Tests.ITestStepTypeUiProvider"/> instance to be used by the provided plug-in.
        /// </summary>
        /// <returns>A <see cref="Core.Interfaces.UI.Tests.ITestStepTypeUiProvider"/> instance.</returns>
        public override Core.Interfaces.UI.Tests.ITestStepTypeUiProvider GetTestStepTypeUiProvider()
        {
            return new Metadata.KeySightTestStepTypeUiProvider();
        }

        /// <summary>
        /// Gets the <see cref="Core.Interfaces.UI.Tests.IDetailedResultsGuidResolver"/> instance to be used by the provided plug-in.
        /// </summary>
        /// <returns>A <see cref="Core.Interfaces.UI.Tests.IDetailedResultsGuidResolver"/> instance.</returns>
        public override Core.Interfaces.UI.Tests.IDetailedResultsGuidResolver GetResultsGuidResolver()
        {
            return new Controls.Helper.MuxDetailedResultsGuidResolver();
        }

        /// <summary>
        /// Gets the <see cref="Core.UI.Providers.SingleAssemblyMenuProvider"/> for this plug-in.
        /// </summary>
        /// <returns>A new instance of type <see cref="Core.UI.Providers.SingleAssemblyMenuProvider"/>.</returns>
        public override Core.Interfaces.UI.IMenuProvider GetMenuProvider()
        {
            // Only menus declared in this UI assembly are discovered.
            return new Core.UI.Providers.SingleAssemblyMenuProvider(System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Gets a <see cref="Core.UI.Providers.SingleAssemblyPropertyEditorProvider"/> instance to get UiReferenceEditors.
        /// </summary>
        /// <returns>A <see cref="Core.UI.Providers.SingleAssemblyPropertyEditorProvider"/> instance.</returns>
        public override Core.Interfaces.UI.PropertyEditors.IPropertyEditorProvider GetPropertyEditorProvider()
        {
            return new Core.UI.Providers.SingleAssemblyPropertyEditorProvider(System.Reflection.Assembly.GetExecutingAssembly());
        }

        /// <inheritdoc/>
        public override void ChangeLanguage(System.Globalization.CultureInfo culture)
        {
            // Application.Current must exist, so this needs a running WPF application.
            var resourcesToAdd = new System.Collections.Generic.List<Core.UI.Helper.ResourceManagerDictionary>()
            {
                new Core.UI.Helper.ResourceManagerDictionary(Resources.StringLUT.ResourceManager, culture)
            };

            // Each call appends another dictionary and leaves earlier ones in place. WPF lets
            // later merged dictionaries win on key lookup, so the newest culture takes effect.
            resourcesToAdd.ForEach(resourceToAdd => System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceToAdd));
        }
    }
}
