// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Slider.
namespace System.Windows.Controls
{
    public partial class Slider : System.Windows.Controls.Primitives.RangeBase
    {
        public Orientation Orientation { get; set; }
    }
}
