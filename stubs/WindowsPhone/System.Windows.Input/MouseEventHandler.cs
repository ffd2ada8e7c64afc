// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.MouseEventHandler.
namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
}
