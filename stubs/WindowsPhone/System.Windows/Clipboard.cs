// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Clipboard.
// Keeps the text in memory for the process.
namespace System.Windows
{
    public static partial class Clipboard
    {
        static string text;

        public static void SetText(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            Clipboard.text = text;
        }

        public static string GetText() { return text ?? ""; }

        public static bool ContainsText() { return !string.IsNullOrEmpty(text); }
    }
}
