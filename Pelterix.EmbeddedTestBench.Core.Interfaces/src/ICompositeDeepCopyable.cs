namespace Pelterix.EmbeddedTestBench.Core.Interfaces;

/// <summary>
/// An interface for making composite deep copies of objects.
/// </summary>
/// <typeparam name="TChild">The type of object to deep copy.</typeparam>
/// <typeparam name="TParent">The type of the parent for the new object.
/// Use this parameter as you normally would in constructors and provide the parent to the new object directly here.
/// This ensures proper immutability of the deep copy result
/// and allows not-nullable setting of the parent in the child.</typeparam>
public interface ICompositeDeepCopyable<out TChild, in TParent>
    where TChild : ICompositeDeepCopyable<TChild, TParent>
{
    /// <summary>
    /// The parent is given at creation, so the copy can set its non-nullable parent in the
    /// constructor instead of attaching it afterwards.
    /// </summary>
    TChild CreateDeepCopy(TParent parent);
}
