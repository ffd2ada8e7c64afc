// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Markup.XamlParseException,
// thrown by the XAML loader (XamlReader.Load, Application.LoadComponent).
namespace System.Windows.Markup
{
    public partial class XamlParseException : Exception
    {
        public XamlParseException() { }
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception innerException) : base(message, innerException) { }
    }
}
