namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// An interface for making deep copies of objects.
/// </summary>
public interface IDeepCopyable<out T>
    where T : IDeepCopyable<T>
{
    /// <summary>
    /// Create a deep copy from this instance.
    /// </summary>
    /// <returns>The deep copy from this instance.</returns>
    T CreateDeepCopy();
}
