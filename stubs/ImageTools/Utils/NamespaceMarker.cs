// Stands in for the ImageTools namespace ImageTools.Utils, which the app imports but uses nothing from.
namespace ImageTools.Utils
{
    // A namespace is only visible from another assembly when it holds a type.
    internal static class NamespaceMarker
    {
    }
}
