// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.VerticalAlignment.
namespace System.Windows
{
    public enum VerticalAlignment { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
}
