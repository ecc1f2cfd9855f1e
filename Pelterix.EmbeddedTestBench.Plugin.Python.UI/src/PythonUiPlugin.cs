using Pelterix.EmbeddedTestBench.Core.Interfaces;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Hardwares.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Providers;
using Pelterix.EmbeddedTestBench.Core.UI;
using Pelterix.EmbeddedTestBench.Core.UI.Helper;
using Pelterix.EmbeddedTestBench.Core.UI.Providers;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.Model.Interfaces;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Controls.DetailViews;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Helper;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Metadata;
using Pelterix.EmbeddedTestBench.Plugin.Python.UI.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace Pelterix.EmbeddedTestBench.Plugin.Python.UI;
/// <summary>
/// Provides a UI wrapper for the Python plugin using a <see cref="PythonPlugin" />
/// </summary>
public sealed class PythonUiPlugin : UiPluginBase
{
    /// <summary>
    /// Stores that <see cref="Dispose()" /> was already called.
    /// </summary>
    private bool disposed;

    /// <summary>
    /// The assembly of this hardware PlugIn assembly.
    /// </summary>
    private static readonly Assembly pythonAssembly = typeof(PythonPlugin).Assembly;

    /// <summary>
    /// The <see cref="PythonPlugin" /> providing this UI
    /// </summary>
    private readonly PythonPlugin basePlugin;

    /// <summary>
    /// The global unique identifier of the UI Plugin.
    /// </summary>
    private readonly Guid identifier = new Guid("{54d879e5-7b00-4592-a8ee-d81fb0876b15}");

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonUiPlugin" /> class.
    /// </summary>
    public PythonUiPlugin()
    {
        // Created first because DisplayName and Vendor forward to it, and this plugin owns it and
        // disposes it.
        basePlugin = new PythonPlugin();
        // The version and the menu, editor and type providers use this UI assembly, while
        // pythonAssembly is the assembly of PythonPlugin.
        Version = Assembly.GetExecutingAssembly().GetName().Version;
        // Read once here, so a later change of Images.Culture does not change the icon this plugin
        // reports.
        Icon = Images.PythonLogo;
    }

    /// <inheritdoc />
    public override string DisplayName => basePlugin.DisplayName;

    /// <inheritdoc />
    /// The global unique identifier of the UI Plugin.
    public override Guid Identifier => identifier;

    /// <inheritdoc />
    /// The version of the UI Plugin.
    public override Version Version { get; }

    /// <inheritdoc />
    /// The vendor of the UI Plugin.
    public override string Vendor => basePlugin.Vendor;

    /// <inheritdoc />
    /// The logo of the UI Plugin.
    public override Bitmap Icon { get; }

    /// <summary>
    /// Standard dispose pattern: true when called from Dispose(), false when called from a
    /// finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Base cleanup runs on every call, including repeated ones; only the code below is guarded
        // by the disposed flag.
        base.Dispose(disposing);
        if (!disposed)
        {
            // On the finalizer path other managed objects may already be finalized, so basePlugin
            // is only touched when disposing.
            if (disposing)
            {
                // Dispose only managed instances
                basePlugin.Dispose();
            }

            // Set on both paths, so a later Dispose(true) after finalizer cleanup does not dispose
            // basePlugin.
            disposed = true;
        }
    }

    /// <inheritdoc />
    public override IPythonPluginSettings RetrieveSettings() => new UiSettings();

    /// <inheritdoc />
    public override IHardwareTypeProvider GetHardwareTypeProvider() => new SingleAssemblyHardwareTypeProvider(pythonAssembly, Assembly.GetExecutingAssembly());

    /// <inheritdoc />
    public override ITestStepTypeUiProvider GetTestStepTypeUiProvider() => new PythonTestStepTypeUiProvider();

    /// <inheritdoc />
    /// Created here, so the provider's SourcePlugin (the calling assembly) is this UI plugin.
    public override IAdditionalDataContractTypeProvider GetAdditionalDataContractTypeProvider() => new PythonDetailDataContractTypeProvider();

    /// <inheritdoc />
    public override IDetailedResultsGuidResolver GetResultsGuidResolver() => new PythonDetailedResultsGuidResolver();

    /// <inheritdoc />
    public override IMenuProvider GetMenuProvider() => new SingleAssemblyMenuProvider(Assembly.GetExecutingAssembly());

    /// <inheritdoc />
    /// Property editors are used in the main window to e.g. set floats with an additional unit.
    public override IPropertyEditorProvider GetPropertyEditorProvider() => new SingleAssemblyPropertyEditorProvider(Assembly.GetExecutingAssembly());

    /// <inheritdoc />
    public override IControlSettings GetSpecificSettingsControl() => new ControlSettings();

    /// <inheritdoc />
    public override void ChangeLanguage(CultureInfo culture) => new List<ResourceManagerDictionary>
    {
        new ResourceManagerDictionary(StringLUT.ResourceManager, culture) // Change UI language
    }.ForEach(name => Application.Current.Resources.MergedDictionaries.Add(name));
}
