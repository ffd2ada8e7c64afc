// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.RelativeSource.
// Self binds to the target element itself; TemplatedParent to the control whose template made it.
namespace System.Windows.Data
{
    public partial class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }

        public RelativeSourceMode Mode { get; set; }
    }
}
