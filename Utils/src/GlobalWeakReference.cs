/// <summary>
/// Utils.WeakReference&lt;T&gt; under the global namespace. The callers write WeakReference&lt;T&gt;
/// with both "using System;" and "using Utils;" (or without "using Utils;"), which on this
/// framework names System.WeakReference&lt;T&gt; (no Target or IsAlive) or is ambiguous; a type of
/// the global namespace is found before either using, so their code compiles unchanged.
/// </summary>
public class WeakReference<T> : Utils.WeakReference<T> where T : class
{
    public WeakReference(T target)
        : base(target)
    {
    }
}
