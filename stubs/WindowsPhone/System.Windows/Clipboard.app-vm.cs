// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Clipboard.
// Added by the app-vm branch (the copy menus of the view models); the text is kept in the process.
namespace System.Windows
{
    public static partial class Clipboard
    {
        internal static string Text { get; private set; }

        public static void SetText(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            Text = text;
        }
    }
}
