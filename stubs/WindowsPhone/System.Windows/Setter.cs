// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Setter.
namespace System.Windows
{
    public partial class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }
}
