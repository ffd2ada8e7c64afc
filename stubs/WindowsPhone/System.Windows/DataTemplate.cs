// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DataTemplate.
namespace System.Windows
{
    public partial class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent()
        {
            return ContentFactory != null ? ContentFactory() : null;
        }
    }
}
