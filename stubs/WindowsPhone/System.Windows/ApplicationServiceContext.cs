// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.ApplicationServiceContext.
namespace System.Windows
{
    public partial class ApplicationServiceContext
    {
        internal ApplicationServiceContext() { }
    }
}
