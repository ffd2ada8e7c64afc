// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.RelativeSource.
// Self binds to the target element itself; TemplatedParent finds nothing (templates are not applied here).
namespace System.Windows.Data
{
    public partial class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }

        public RelativeSourceMode Mode { get; set; }
    }
}
