/*
 * Minimal lookup: check whether a key exists, then fetch its value.
 */
namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

public interface ICache<in TKey, out TValue>
{
    bool ExistsInCache(TKey key);
    TValue GetFromCache(TKey key);
}
