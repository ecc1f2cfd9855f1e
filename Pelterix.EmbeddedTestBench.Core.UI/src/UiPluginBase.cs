using System.Drawing;
using System.Globalization;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.PropertyEditors;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tools;

namespace Pelterix.EmbeddedTestBench.Core.UI;

/// <summary>
/// Base for a UI plugin. The optional providers return <see langword="null" /> unless overridden.
/// </summary>
public abstract class UiPluginBase : PluginBase, IUiPlugin
{
    /// <inheritdoc />
    public abstract Bitmap Icon { get; }

    /// <summary>
    /// The step types of a UI plugin are those of its UI provider, so model and UI views agree.
    /// </summary>
    public override ITestStepTypeProvider GetTestStepTypeProvider() => GetTestStepTypeUiProvider();

    /// <inheritdoc />
    public virtual ITestStepTypeUiProvider GetTestStepTypeUiProvider() => null;

    /// <inheritdoc />
    public virtual IDetailedResultsGuidResolver GetResultsGuidResolver() => null;

    /// <inheritdoc />
    public virtual IMenuProvider GetMenuProvider() => null;

    /// <inheritdoc />
    public virtual IPropertyEditorProvider GetPropertyEditorProvider() => null;

    /// <inheritdoc />
    public virtual IControlSettings GetSpecificSettingsControl() => null;

    /// <inheritdoc />
    public virtual IEnumerable<ITool> GetTools() => Array.Empty<ITool>();

    /// <inheritdoc />
    public virtual void ChangeLanguage(CultureInfo culture) => throw new NotImplementedException();
}
