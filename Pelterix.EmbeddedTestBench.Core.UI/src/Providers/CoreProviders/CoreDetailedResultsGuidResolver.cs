/*
 * Maps one fixed window GUID to a detailed-results window for request-values test steps and to the
 * dependency property that carries that window's details value. CanBeResolved is the gate: both
 * other methods call it first and throw KeyNotFoundException for any other GUID.
 */
using System.ComponentModel;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Model.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Resources;
using Pelterix.EmbeddedTestBench.Core.UI.Controls.RequestableValues.ResultControls;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.CoreProviders;

/// <summary>
/// The guid resolver for detailed results controls contained within the Core UI.
/// </summary>
internal sealed class CoreDetailedResultsGuidResolver : IDetailedResultsGuidResolver
{
    private readonly Guid requestableValuesResultEditorGuid;

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreDetailedResultsGuidResolver"/> class.
    /// </summary>
    public CoreDetailedResultsGuidResolver()
    {
        // The literal is parsed in the braced "B" format, so ParseExact would throw
        // FormatException if the braces were removed.
        requestableValuesResultEditorGuid = Guid.ParseExact("{781C8F11-4580-4F2E-B763-29A39A4DECD2}", "B");
    }

    /// <inheritdoc/>
    public bool CanBeResolved(Guid windowGuid)
    {
        return requestableValuesResultEditorGuid == windowGuid;
    }

    /// <inheritdoc/>
    public Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty,
        ITestStepType testStepType, Window owner, [Localizable(true)] string windowTitle)
    {
        // The GUID is checked before the null checks, so an unknown GUID throws
        // KeyNotFoundException even when other arguments are null.
        if (CanBeResolved(windowGuid) is false)
        {
            throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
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

        // Only RequestValuesTestStepType has a window here; any other non-null step type falls
        // through to the InvalidOperationException below.
        if (testStepType is RequestValuesTestStepType requestValuesTestStepType)
        {
            return new RequestableValuesDetailedResultsWindow(requestValuesTestStepType.RequestableValues, owner, windowTitle);
        }

        throw new InvalidOperationException(ExceptionMessages.TestStepTypeInvalidInCurrentContext);
    }

    /// <inheritdoc/>
    public DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid)
    {
        if (CanBeResolved(windowGuid) is false)
        {
            throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
        }

        // This returns the same static property for the one accepted GUID; callers use it to bind
        // the value shown in the window that CreateDetailedResultsWindow returns.
        return RequestableValuesDetailedResultsWindow.DetailsValueDependencyProperty;
    }

}
