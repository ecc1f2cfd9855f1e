/*
 * A cache that also exposes all of its cached values for enumeration.
 */
using System.Collections.Generic;

namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface IEnumerableCache<in TKey, out TValue> : ICache<TKey, TValue>
{
    public IEnumerable<TValue> CachedValues { get; }
}
