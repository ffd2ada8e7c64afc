// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.PenLineJoin.
namespace System.Windows.Media
{
    public enum PenLineJoin { Miter = 0, Bevel = 1, Round = 2 }
}
