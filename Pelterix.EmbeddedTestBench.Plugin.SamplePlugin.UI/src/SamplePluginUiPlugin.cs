using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.UI;
using Pelterix.EmbeddedTestBench.Core.UI.Helper;
using Pelterix.EmbeddedTestBench.Core.UI.Providers;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Controls;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Helper;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Metadata;
using Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI.Resources;

namespace Pelterix.EmbeddedTestBench.Plugin.SamplePlugin.UI;

/// <summary>
/// Provides a UI wrapper for the sample plugin using a <see cref="SamplePluginPlugin" />.
/// </summary>
public sealed class SamplePluginUiPlugin : UiPluginBase
{
    /// <summary>
    /// Stores that <see cref="Dispose(bool)" /> was already called.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The <see cref="SamplePluginPlugin" /> providing this UI.
    /// </summary>
    private readonly SamplePluginPlugin basePlugin;

    /// <summary>
    /// The global unique identifier of the UI plugin; it must stay the same across builds.
    /// </summary>
    private readonly Guid identifier = new("{3f0c8d2e-6a51-4b7e-9c3d-5e2a7f1b8c46}");

    /// <summary>
    /// Initializes a new instance of the <see cref="SamplePluginUiPlugin" /> class.
    /// </summary>
    public SamplePluginUiPlugin()
    {
        // DisplayName and Vendor forward to the model plugin, which this plugin owns and disposes.
        basePlugin = new SamplePluginPlugin();
        // The version is the one of this UI assembly.
        Version = Assembly.GetExecutingAssembly().GetName().Version;
    }

    /// <inheritdoc />
    public override string DisplayName => basePlugin.DisplayName;

    /// <inheritdoc />
    public override Guid Identifier => identifier;

    /// <inheritdoc />
    public override Version Version { get; }

    /// <inheritdoc />
    public override string Vendor => basePlugin.Vendor;

    /// <inheritdoc />
    /// The sample plugin has no logo.
    public override Bitmap Icon => null;

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (!disposed)
        {
            if (disposing)
            {
                basePlugin.Dispose();
            }

            disposed = true;
        }
    }

    /// <inheritdoc />
    public override IPluginSettings RetrieveSettings() => new UiSettings();

    /// <inheritdoc />
    public override IHardwareTypeProvider GetHardwareTypeProvider() => new SamplePluginHardwareTypeUiProvider();

    /// <inheritdoc />
    public override ITestStepTypeUiProvider GetTestStepTypeUiProvider() => new SamplePluginTestStepTypeUiProvider();

    /// <inheritdoc />
    public override IDetailedResultsGuidResolver GetResultsGuidResolver() => new SamplePluginDetailedResultsGuidResolver();

    /// <inheritdoc />
    public override IMenuProvider GetMenuProvider() => new SingleAssemblyMenuProvider(Assembly.GetExecutingAssembly());

    /// <inheritdoc />
    /// Finds the editor of the sample plugin's own string property (CustomStringControl).
    public override IPropertyEditorProvider GetPropertyEditorProvider() => new SingleAssemblyPropertyEditorProvider(Assembly.GetExecutingAssembly());

    /// <inheritdoc />
    public override IControlSettings GetSpecificSettingsControl() => new ControlSettings();

    /// <inheritdoc />
    public override void ChangeLanguage(CultureInfo culture) => new List<ResourceManagerDictionary>
    {
        new ResourceManagerDictionary(StringLUT.ResourceManager, culture) // Change UI language
    }.ForEach(name => Application.Current.Resources.MergedDictionaries.Add(name));
}
