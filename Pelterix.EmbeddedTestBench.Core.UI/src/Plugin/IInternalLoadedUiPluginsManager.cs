using System.Globalization;

using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tools;
using Pelterix.EmbeddedTestBench.Core.Model.Plugin;
using Pelterix.EmbeddedTestBench.Core.UI.Providers.CoreProviders;

namespace Pelterix.EmbeddedTestBench.Core.UI.Plugin;

/// <summary>
/// The plugin loader of the WPF programs: the model plugins and the UI plugins, with the providers
/// composed from the core and from the plugins.
/// </summary>
internal interface IInternalLoadedUiPluginsManager : IInternalPluginLoader, IUiPluginResolver
{
    CoreTestStepTypeUiProvider CoreTestStepTypeUiProvider { get; }

    IEnumerable<IUiPlugin> LoadedUiPlugins { get; }

    IEnumerable<ITool> LoadedTools { get; }

    ITestStepTypeUiProvider GetTestStepTypeUiProvider();

    IDetailedResultsGuidResolver GetResultsGuidResolver();

    IMenuProvider GetMenuProvider();

    IPropertyEditorProvider GetPropertyEditorProvider();

    /// <summary>
    /// Switches every UI plugin to <paramref name="culture" />.
    /// </summary>
    void ChangeLanguage(CultureInfo culture);
}
