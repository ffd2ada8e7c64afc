// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.CheckBox.
namespace System.Windows.Controls
{
    public partial class CheckBox : System.Windows.Controls.Primitives.ToggleButton
    {
    }
}
