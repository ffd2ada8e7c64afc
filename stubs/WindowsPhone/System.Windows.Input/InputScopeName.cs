// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.InputScopeName.
namespace System.Windows.Input
{
    public partial class InputScopeName : DependencyObject
    {
        public InputScopeName() { }
        public InputScopeName(InputScopeNameValue nameValue) { NameValue = nameValue; }
        public InputScopeNameValue NameValue { get; set; }
    }
}
