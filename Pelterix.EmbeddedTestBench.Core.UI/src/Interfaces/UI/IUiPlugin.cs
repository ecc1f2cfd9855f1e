using System.Drawing;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tools;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI;

/// <summary>
/// A plugin with a user interface part; the WPF programs load it beside the model plugins.
/// Optional providers may be <see langword="null" />.
/// </summary>
public interface IUiPlugin : IPlugin
{
    Bitmap Icon { get; }

    ITestStepTypeUiProvider GetTestStepTypeUiProvider();

    IDetailedResultsGuidResolver GetResultsGuidResolver();

    IMenuProvider GetMenuProvider();

    IPropertyEditorProvider GetPropertyEditorProvider();

    /// <summary>
    /// The control shown on the plugin's tab of the settings window.
    /// </summary>
    IControlSettings GetSpecificSettingsControl();

    IEnumerable<ITool> GetTools();

    /// <summary>
    /// Switches the plugin's texts to <paramref name="culture" />; throws
    /// <see cref="NotImplementedException" /> if the plugin can't.
    /// </summary>
    void ChangeLanguage(CultureInfo culture);
}
