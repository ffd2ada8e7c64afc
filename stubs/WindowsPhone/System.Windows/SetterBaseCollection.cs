// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.SetterBaseCollection.
namespace System.Windows
{
    public partial class SetterBaseCollection : PresentationFrameworkCollection<SetterBase>
    {
        public bool IsSealed { get; internal set; }
    }
}
