// Stands in for the ImageTools namespace ImageTools.IO.Bmp, which the app imports but uses nothing from.
namespace ImageTools.IO.Bmp
{
    // A namespace is only visible from another assembly when it holds a type.
    internal static class NamespaceMarker
    {
    }
}
