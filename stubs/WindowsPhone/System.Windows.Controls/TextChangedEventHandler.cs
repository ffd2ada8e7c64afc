// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.TextChangedEventHandler.
namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
}
