// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.MouseButtonEventHandler.
namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
