// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Shapes.Ellipse.
namespace System.Windows.Shapes
{
    public sealed partial class Ellipse : Shape
    {
    }
}
