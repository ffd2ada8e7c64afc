// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.UriMapperBase.
namespace System.Windows.Navigation
{
    public abstract partial class UriMapperBase : DependencyObject
    {
        public abstract Uri MapUri(Uri uri);
    }
}
