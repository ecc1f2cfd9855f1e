using System.ComponentModel;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;

/// <summary>
/// Creates the detailed results window named by a result details editor GUID.
/// </summary>
public interface IDetailedResultsGuidResolver
{
    bool CanBeResolved(Guid windowGuid);

    Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty,
        ITestStepType testStepType, Window owner, [Localizable(true)] string windowTitle);

    DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid);
}
