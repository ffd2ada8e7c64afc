// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DependencyPropertyChangedEventHandler.
namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
}
