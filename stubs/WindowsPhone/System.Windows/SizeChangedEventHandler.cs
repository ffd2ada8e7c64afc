// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.SizeChangedEventHandler.
namespace System.Windows
{
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
}
