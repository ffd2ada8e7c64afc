// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Interop.SilverlightHost.
namespace System.Windows.Interop
{
    /// <summary>The namespace is imported by the parts; no member of it is used.</summary>
    public sealed partial class SilverlightHost
    {
    }
}
