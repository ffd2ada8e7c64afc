// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.SelectionChangedEventHandler.
namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
