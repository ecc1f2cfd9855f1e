/*
 * Merges several detailed-results resolvers into one. The constructor drops null entries and keeps
 * the rest in order. Each query asks them in turn until one reports it can resolve the window
 * GUID. Creating a window and fetching its dependency property both use that same lookup, so both
 * throw when no resolver claims the GUID.
 */
using System.ComponentModel;
using System.Windows;
using Pelterix.EmbeddedTestBench.Core.Interfaces.Tests.Types;
using Pelterix.EmbeddedTestBench.Core.Interfaces.UI.Tests;
using Pelterix.EmbeddedTestBench.Core.Resources;

namespace Pelterix.EmbeddedTestBench.Core.UI.Providers.Composed;

/// <summary>
/// Combines detailed results resolvers: the first resolver, in constructor order, that can resolve
/// a window GUID answers.
/// </summary>
internal sealed class ComposedDetailedResultsGuidResolver : IDetailedResultsGuidResolver
{
    private readonly List<IDetailedResultsGuidResolver> savedResolvers;

    public ComposedDetailedResultsGuidResolver(IEnumerable<IDetailedResultsGuidResolver> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException(nameof(collection));
        }

        // Copies the sequence once, so later changes to the caller's collection do not reach this
        // resolver; with an empty list every lookup fails.
        savedResolvers = new List<IDetailedResultsGuidResolver>(collection.Where(resolver => resolver != null));
    }

    public bool CanBeResolved(Guid windowGuid) => savedResolvers.Any(resolver => resolver.CanBeResolved(windowGuid));

    public Window CreateDetailedResultsWindow(Guid windowGuid, DependencyProperty resultDetailsValueDependencyProperty,
        ITestStepType testStepType, Window owner, [Localizable(true)] string windowTitle) =>
        FindResolver(windowGuid).CreateDetailedResultsWindow(windowGuid, resultDetailsValueDependencyProperty, testStepType,
            owner, windowTitle);

    public DependencyProperty GetDetailsValueDependencyProperty(Guid windowGuid) =>
        FindResolver(windowGuid).GetDetailsValueDependencyProperty(windowGuid);

    /// <summary>
    /// Uses the same test as CanBeResolved, so a true from CanBeResolved means this finds a
    /// resolver; otherwise it throws KeyNotFoundException instead of returning null.
    /// </summary>
    private IDetailedResultsGuidResolver FindResolver(Guid windowGuid) =>
        savedResolvers.FirstOrDefault(resolver => resolver.CanBeResolved(windowGuid))
        ?? throw new KeyNotFoundException(ExceptionMessages.GuidInCacheNotFound);
}
