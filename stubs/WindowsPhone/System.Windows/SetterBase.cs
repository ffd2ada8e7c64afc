// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.SetterBase.
namespace System.Windows
{
    public abstract partial class SetterBase : DependencyObject
    {
        public bool IsSealed { get; internal set; }
    }
}
