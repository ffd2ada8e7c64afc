// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Ink.Stroke.
namespace System.Windows.Ink
{
    /// <summary>The namespace is imported by the parts; no member of it is used.</summary>
    public sealed partial class Stroke : DependencyObject
    {
    }
}
