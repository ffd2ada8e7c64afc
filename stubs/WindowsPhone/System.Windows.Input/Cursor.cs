// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.Cursor.
namespace System.Windows.Input
{
    public sealed partial class Cursor
    {
        internal Cursor() { }
    }
}
