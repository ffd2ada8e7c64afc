// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.TextDecorations.
namespace System.Windows
{
    public static partial class TextDecorations
    {
        static readonly TextDecorationCollection underline = new TextDecorationCollection();
        public static TextDecorationCollection Underline { get { return underline; } }
    }
}
