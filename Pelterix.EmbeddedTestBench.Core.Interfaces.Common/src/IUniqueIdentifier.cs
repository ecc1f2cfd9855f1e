using System;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces.Common;

/// <summary>
/// Interface for a global unique identifier.
/// </summary>
public interface IUniqueIdentifier
{
    /// <summary>
    /// Gets the global unique identifier.
    /// </summary>
    public Guid ID { get; }
}
