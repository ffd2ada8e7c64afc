// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.GeneralTransform.
namespace System.Windows.Media
{
    public abstract partial class GeneralTransform : DependencyObject
    {
        public Point Transform(Point point) { Point result; TryTransform(point, out result); return result; }
        public virtual bool TryTransform(Point inPoint, out Point outPoint) { outPoint = Value.Transform(inPoint); return true; }
        /// <summary>
        /// Maps two corners only, where the phone runtime bounds all four.
        /// </summary>
        public Rect TransformBounds(Rect rect) { var a = Transform(new Point(rect.Left, rect.Top)); var b = Transform(new Point(rect.Right, rect.Bottom)); return new Rect(a, b); }
        public GeneralTransform Inverse
        {
            get
            {
                var m = Value.Norm();
                var det = m.M11 * m.M22 - m.M12 * m.M21;
                if (det == 0) return new MatrixTransform();
                return new MatrixTransform { Matrix = new Matrix(m.M22 / det, -m.M12 / det, -m.M21 / det, m.M11 / det,
                    (m.M21 * m.OffsetY - m.M22 * m.OffsetX) / det, (m.M12 * m.OffsetX - m.M11 * m.OffsetY) / det) };
            }
        }
        internal virtual Matrix Value { get { return Matrix.Identity; } }
    }
}
