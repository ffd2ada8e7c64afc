// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.LineStackingStrategy.
namespace System.Windows
{
    public enum LineStackingStrategy { MaxHeight = 0, BlockLineHeight = 1 }
}
