// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Button.
namespace System.Windows.Controls
{
    public partial class Button : System.Windows.Controls.Primitives.ButtonBase
    {
    }
}
