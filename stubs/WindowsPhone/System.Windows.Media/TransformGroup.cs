// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.TransformGroup.
namespace System.Windows.Media
{
    public sealed partial class TransformGroup : Transform
    {
        public TransformGroup() { Children = new TransformCollection(); }
        public TransformCollection Children { get; set; }
        internal override Matrix Value
        {
            get
            {
                var m = Matrix.Identity;
                foreach (var t in Children) m = Matrix.Multiply(m, t.Value);
                return m;
            }
        }
    }
}
