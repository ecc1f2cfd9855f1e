/*
 * Wraps an element of type T as a checkable tree node; children go to the base class, and the
 * one-argument constructor supplies none.
 */
namespace Pelterix.EmbeddedTestBench.Core.UI.Export.ViewModel;

internal sealed class CheckableElement<T> : CheckableElementBase where T : notnull
{
    public T Element { get; }

    public CheckableElement(T element)
        : this(element, Array.Empty<CheckableElement<T>>())
    {
    }

    public CheckableElement(T element, IEnumerable<CheckableElementBase> collection)
        : base(collection)
    {
        this.Element = element;
    }
}
