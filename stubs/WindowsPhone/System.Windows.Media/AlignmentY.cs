// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.AlignmentY.
namespace System.Windows.Media
{
    public enum AlignmentY { Top = 0, Center = 1, Bottom = 2 }
}
