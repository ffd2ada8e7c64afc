// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.RelativeSourceMode.
namespace System.Windows.Data
{
    public enum RelativeSourceMode
    {
        TemplatedParent = 1,
        Self = 2,
    }
}
