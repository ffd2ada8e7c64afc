// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.StartupEventHandler.
namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
}
