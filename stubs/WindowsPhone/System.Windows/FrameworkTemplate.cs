// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FrameworkTemplate.
namespace System.Windows
{
    public abstract partial class FrameworkTemplate : DependencyObject
    {
        /// <summary>Makes one copy of the template's content; the XAML loader fills it.</summary>
        internal Func<DependencyObject> ContentFactory { get; set; }
    }
}
