// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.ApplicationUnhandledExceptionEventArgs.
namespace System.Windows
{
    public partial class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }
}
