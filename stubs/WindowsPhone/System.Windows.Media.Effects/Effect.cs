// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Effects.Effect.
namespace System.Windows.Media.Effects
{
    /// <summary>The namespace is imported by the parts; nothing is drawn.</summary>
    public abstract partial class Effect : DependencyObject
    {
    }
}
