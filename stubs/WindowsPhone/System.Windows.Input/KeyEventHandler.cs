// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.KeyEventHandler.
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}
