/*
 * Bundles one puzzle cell's ScrollViewer with its transforms, animations, center and radii. The
 * constructor sets the projection's CenterOfRotationZ to 0.5 and builds TransGroup with the
 * rotation first and the scale second, so the scale applies to already rotated content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyneRel.Model
{
    public class PuzzleCell
    {
        public ScrollViewer SV { get; set; }
        public RotateTransform RotateTrans { get; set; }
        public PlaneProjection Project { get; set; }
        public ScaleTransform ScaleTrans { get; set; }
        public TransformGroup TransGroup { get; set; }

        /// <summary>
        /// The four animations are public fields that start null; nothing here creates them.
        /// </summary>
        public DoubleAnimation xAnimation;
        public DoubleAnimation yAnimation;
        public DoubleAnimation wAnimation;
        public DoubleAnimation hAnimation;

        public Point CenterPoint { get; set; }

        public double RadiusX { get; set; }
        public double RadiusY { get; set; }

        public PuzzleCell()
        {
            Project = new PlaneProjection();
            Project.CenterOfRotationZ = 0.5;
            RotateTrans = new RotateTransform();
            ScaleTrans = new ScaleTransform();
            TransGroup = new TransformGroup();
            TransGroup.Children.Add(RotateTrans);
            TransGroup.Children.Add(ScaleTrans);
        }
    }
}
