// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.GridUnitType.
namespace System.Windows
{
    public enum GridUnitType { Auto = 0, Pixel = 1, Star = 2 }
}
